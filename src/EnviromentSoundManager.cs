/*
 * Plays ambient sound in rounds. An optional looping background clip starts once; after that,
 * rounds of one-shot clips are spawned from sub-containers picked in rowPlay order. Update counts
 * time against the longest clip of the current round. When that time runs out, it sets transition
 * and starts PlayNext, which waits two seconds and calls MainContainerIndex. That method rolls the
 * sub-container's probability and either skips to the next rowPlay entry or calls
 * CreateAudioSources, which rolls each clip, spawns a source for each clip that wins, and clears
 * transition so the timer runs again.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class EnviromentSoundManager : MonoBehaviour
{
    /// <summary>
    /// Settings for the one-shot rounds; its subContainerIndex changes at runtime as rounds
    /// advance.
    /// </summary>
    [Header("ESM MAIN CONTAINER")] public MainContainer _mainContainer;
    [Header("BACKGROUND LOOP SOUND")] public BgLoop _BackgroundLoopSound;

    /// <summary>
    /// Created in Start; holds the single background loop source.
    /// </summary>
    [Header("TEMP")] private GameObject bgParent;
    /// <summary>
    /// Created in Start; parent of every one-shot source spawned by CreateAudioSources.
    /// </summary>
    private GameObject envParent;


    //Other
    [HideInInspector] public bool transition;

    //Audio timers
    [HideInInspector] public float audioTimer;
    /// <summary>
    /// Length in seconds of the longest clip in the current round; -1 means no clip, so the next
    /// Update ends the round at once.
    /// </summary>
    [HideInInspector] public float curAudioMaxLength;

    //Audio source
    private AudioSource audioVar;

    //----The following is the container for looping audio -----
    [Serializable]
    public class BgLoop
    {
        public AudioClip audioClip;

        [Header("Audio Settings")] [Range(0, 1)]
        public float volume = 1f;

        [Range(0.8f, 1.2f)] public float pitch = 1f;
    }

    //----The following is the main container class for individual sound sources -----
    [Serializable]
    public class MainContainer
    {
        /// <summary>
        /// Index into rowPlay, not into _subContanier; it wraps back to 0 after the last entry.
        /// </summary>
        [Header("Current container index")] public int subContainerIndex;
        /// <summary>
        /// Holds 1-based positions in _subContanier, played in order; for example {2,1} plays
        /// _subContanier[1] and then _subContanier[0].
        /// </summary>
        public int[] rowPlay;

        [Header("Audio Output")] public AudioMixerGroup outputAudioGroup;

        //To play multiple sound effects on #1 Container of the Main Container(Container #1, Container #2)
        [Header("Sub-Containers")] public SubContainers[] _subContanier;

        [Serializable]
        public class SubContainers
        {
            /// <summary>
            /// Percent chance that this sub-container plays when its turn comes; at 100 it is never
            /// skipped, because the roll never exceeds 100.
            /// </summary>
            [Header("ESM AUDIOCLIPS")] [Range(10, 100)]
            public float subContainerPropability = 100f;

            public AudioProperties[] _audioProperties;

            //CreateAudioContainer
            [Serializable]
            public class AudioProperties
            {
                public AudioClip audioClip;

                /// <summary>
                /// Percent chance that this clip plays in a round; each clip is rolled on its own.
                /// </summary>
                [Range(10, 100)] public float audioProbabilities = 100f;

                [Header("Audio Settings")] [Range(0, 1)]
                public float volume = 1f;

                [Range(0.8f, 1.2f)] public float pitch = 1f;
            }
        }
    }

    private void Start()
    {
        // An optional AudioSource on this object acts as a template for the spatial settings of
        // every spawned one-shot.
        if (GetComponent<AudioSource>() != null)
        {
            audioVar = GetComponent<AudioSource>();
        }

        //Create Gameobject Parents
        bgParent = new GameObject();
        bgParent.transform.SetParent(transform);
        bgParent.name = "BackgroundSound";

        envParent = new GameObject();
        envParent.transform.SetParent(transform);
        envParent.name = "EnviromentSounds";


        // The background loop is only built when a clip is assigned.
        if (_BackgroundLoopSound.audioClip != null)
        {
            CreateBackroundAudioLoop();
        }


        //Start playback
        audioTimer = 0;
        // The timer is 0 and the limit is -1, so the first Update (0 > -1) starts a round right
        // away, after PlayNext's two-second wait.
        curAudioMaxLength = -1;
    }


    //Looping audio
    private void CreateBackroundAudioLoop()
    {
        // The loop source lives under bgParent; spatialBlend 0 below makes it a 2D sound, and loop
        // keeps it playing for the object's lifetime.
        var bgAudio = new GameObject();
        bgAudio.transform.SetParent(bgParent.transform);
        bgAudio.AddComponent<AudioSource>();

        bgAudio.GetComponent<AudioSource>().playOnAwake = true;
        bgAudio.GetComponent<AudioSource>().loop = true;
        bgAudio.GetComponent<AudioSource>().clip = _BackgroundLoopSound.audioClip;
        bgAudio.GetComponent<AudioSource>().volume = _BackgroundLoopSound.volume;
        bgAudio.GetComponent<AudioSource>().pitch = _BackgroundLoopSound.pitch;
        bgAudio.GetComponent<AudioSource>().panStereo = 0;
        bgAudio.GetComponent<AudioSource>().spatialBlend = 0;
        bgAudio.GetComponent<AudioSource>().reverbZoneMix = 1;
        bgAudio.GetComponent<AudioSource>().dopplerLevel = 1;
        bgAudio.GetComponent<AudioSource>().spread = 0;
        bgAudio.GetComponent<AudioSource>().minDistance = 1;
        bgAudio.GetComponent<AudioSource>().maxDistance = 500;
        bgAudio.GetComponent<AudioSource>().rolloffMode = AudioRolloffMode.Logarithmic;
        // This uses the same mixer group as the one-shots and is assigned even when that group is
        // null.
        bgAudio.GetComponent<AudioSource>().outputAudioMixerGroup = _mainContainer.outputAudioGroup;
        bgAudio.GetComponent<AudioSource>().Play();
    }

    //Destroy old dynamic sounds
    private void DestroyAudioSources_OLD()
    {
        int childs = envParent.transform.childCount;
        for (var i = 0; i < childs; i++)
        {
            Destroy(envParent.transform.GetChild(i).gameObject);
        }
    }


    private void CreateAudioSources()
    {
        //timer
        audioTimer = 0;
        curAudioMaxLength = -1;


        // Converts the 1-based rowPlay entry to an array index; for example, with rowPlay {3,1}
        // and index 0 this picks _subContanier[2].
        int rowPlay = _mainContainer.rowPlay[_mainContainer.subContainerIndex] - 1;
        float[] randomValue = new float[_mainContainer._subContanier[rowPlay]._audioProperties.Length];

        // Slots stay null for clips that lose their roll.
        GameObject[] audioContainer = new GameObject[randomValue.Length];
        float[] audioLength = new float[randomValue.Length];


        //Create sound pool
        for (int i = 0; i < randomValue.Length; i++)
        {
            // Each clip gets a fresh roll; a clip with audioProbabilities 60 plays when the roll
            // is 60 or less, about 60 percent of the time.
            float randomRange = UnityEngine.Random.Range(0f, 100f);
            randomValue[i] = _mainContainer._subContanier[rowPlay]._audioProperties[i].audioProbabilities;
            if (randomValue[i] >= randomRange)
            {
                audioContainer[i] = new GameObject();
                audioContainer[i].transform.SetParent(envParent.transform);
                audioContainer[i].AddComponent<AudioSource>();
                audioContainer[i].GetComponent<AudioSource>().playOnAwake = true;
                audioContainer[i].GetComponent<AudioSource>().loop = false;
                audioContainer[i].GetComponent<AudioSource>().clip =
                    _mainContainer._subContanier[rowPlay]._audioProperties[i].audioClip;
                audioContainer[i].GetComponent<AudioSource>().volume =
                    _mainContainer._subContanier[rowPlay]._audioProperties[i].volume;
                audioContainer[i].GetComponent<AudioSource>().pitch =
                    _mainContainer._subContanier[rowPlay]._audioProperties[i].pitch;


                //Get Paramaters From Attatched Audio Script
                if (audioVar != null)
                {
                    // Spatial settings are copied only when the template source exists; otherwise
                    // the new source keeps Unity's defaults.
                    audioContainer[i].GetComponent<AudioSource>().panStereo = audioVar.panStereo;
                    audioContainer[i].GetComponent<AudioSource>().spatialBlend = audioVar.spatialBlend;
                    audioContainer[i].GetComponent<AudioSource>().reverbZoneMix = audioVar.reverbZoneMix;
                    audioContainer[i].GetComponent<AudioSource>().dopplerLevel = audioVar.dopplerLevel;
                    audioContainer[i].GetComponent<AudioSource>().spread = audioVar.spread;
                    audioContainer[i].GetComponent<AudioSource>().minDistance = audioVar.minDistance;
                    audioContainer[i].GetComponent<AudioSource>().maxDistance = audioVar.maxDistance;
                    audioContainer[i].GetComponent<AudioSource>().rolloffMode = audioVar.rolloffMode;
                }

                if (_mainContainer.outputAudioGroup != null)
                {
                    audioContainer[i].GetComponent<AudioSource>().outputAudioMixerGroup =
                        _mainContainer.outputAudioGroup;
                }

                audioContainer[i].AddComponent<SoundLength>();
                audioContainer[i].GetComponent<AudioSource>().Play();
                //Check if length of audio is longer than the previous one
                if (curAudioMaxLength < audioContainer[i].GetComponent<AudioSource>().clip.length)
                {
                    curAudioMaxLength = audioContainer[i].GetComponent<AudioSource>().clip.length;
                }
            }
        }

        // Clearing transition resumes the timer in Update; if no clip won, curAudioMaxLength is
        // still -1 and the next frame ends the round.
        transition = false;
    }


    private void MainContainerIndex()
    {
        float randomRange = UnityEngine.Random.Range(0f, 100f);
        int rowPlay = _mainContainer.rowPlay[_mainContainer.subContainerIndex] - 1;
        // The sub-container is skipped when the roll is above its probability; for example,
        // probability 30 with a roll of 45 is a skip.
        if (_mainContainer._subContanier[rowPlay].subContainerPropability < randomRange)
        {
            //Indexer
            _mainContainer.subContainerIndex++;

            //if sub container index fall outside the rowplay, set index to 0
            if (_mainContainer.subContainerIndex > _mainContainer.rowPlay.Length - 1)
            {
                // During the five-second retry below, transition stays true, so Update cannot
                // start a second chain of rounds.
                _mainContainer.subContainerIndex = 0;
            }

            //try again with next container
            Invoke("MainContainerIndex", 5);
        }
        else
        {
            CreateAudioSources();
            // Moves past the entry just played, wrapping with modulo; with three entries, index 2
            // becomes 0.
            _mainContainer.subContainerIndex = (_mainContainer.subContainerIndex + 1) % _mainContainer.rowPlay.Length;
        }
    }

    private void Update()
    {
        // While transition is true, a round is pending (waiting or retrying), so the timer is
        // paused.
        if (!transition)
        {
            audioTimer += Time.deltaTime;
            if (audioTimer > curAudioMaxLength)
            {
                transition = true;
                StartCoroutine(PlayNext());
            }
        }
    }

    IEnumerator PlayNext()
    {
        // Gives a two-second gap between the end of one round and the start of the next.
        yield return new WaitForSeconds(2);
        MainContainerIndex();
    }
}

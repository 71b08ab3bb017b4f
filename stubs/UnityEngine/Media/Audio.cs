// Stand-in for Unity's audio (engine not available here): sources play a clip for clip.length seconds
// of game time, clips hold samples or read them from a PCM callback, mixers keep parameters and snapshots.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic }

    public class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        float[] data;
        bool stream;
        PCMReaderCallback reader;
        PCMSetPositionCallback setPosition;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream,
            PCMReaderCallback pcmreadercallback = null, PCMSetPositionCallback pcmsetpositioncallback = null)
        {
            return new AudioClip
            {
                name = name, samples = lengthSamples, channels = channels, frequency = frequency, stream = stream,
                reader = pcmreadercallback, setPosition = pcmsetpositioncallback,
                data = new float[lengthSamples * channels]
            };
        }

        // A clip with a reader fills `data` from it; otherwise copies the stored samples from offsetSamples on.
        public bool GetData(float[] data, int offsetSamples)
        {
            if (reader != null)
            {
                setPosition?.Invoke(offsetSamples);
                reader(data);
                return true;
            }
            if (this.data == null) return false;
            for (int i = 0; i < data.Length; i++)
            {
                int j = offsetSamples * channels + i;
                data[i] = j < this.data.Length ? this.data[j] : 0f;
            }
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, panStereo, spatialBlend, reverbZoneMix = 1f, dopplerLevel = 1f, spread;
        public float minDistance = 1f, maxDistance = 500f;
        public bool loop, playOnAwake = true;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        public AudioMixerGroup outputAudioMixerGroup;
        [System.NonSerialized] bool playing;
        [System.NonSerialized] float startTime;

        // Playing until clip.length seconds of game time have passed since Play (forever when looping).
        public bool isPlaying => playing && clip != null && isActiveAndEnabled
            && (loop || Time.time < startTime + clip.length);

        public void Play()
        {
            playing = clip != null;
            // Pitch is ignored here: isPlaying counts the clip as playing for clip.length seconds
            // of Time.time from this moment, whereas in Unity pitch changes the playback speed and
            // so how long the clip lasts.
            startTime = Time.time;
        }

        public void Stop() { playing = false; }

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() { playing = false; }
    }

    public class AudioListener : Behaviour { }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();

        // Set by AudioMixerSnapshot.TransitionTo (host/test reads it).
        public AudioMixerSnapshot CurrentSnapshot { get; internal set; }

        /// <summary>
        /// This stub always returns true and stores any name, whereas Unity's SetFloat returns
        /// false when the mixer has no exposed parameter of that name.
        /// </summary>
        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);

        public AudioMixerSnapshot FindSnapshot(string name) => snapshots.Find(s => s.name == name);

        // Host: the snapshots an asset would hold.
        public AudioMixerSnapshot AddSnapshot(string name)
        {
            var s = new AudioMixerSnapshot { name = name, audioMixer = this };
            snapshots.Add(s);
            return s;
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }
        public float lastTransitionTime { get; private set; }

        public void TransitionTo(float timeToReach)
        {
            // Nothing is blended here: the snapshot becomes current at once and timeToReach is
            // only recorded, while Unity fades the mixer to it over that many seconds.
            lastTransitionTime = timeToReach;
            audioMixer.CurrentSnapshot = this;
        }
    }

    public class AudioMixerGroup : Object { }
}

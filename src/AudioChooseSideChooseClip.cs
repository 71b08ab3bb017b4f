using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// After each enable, plays one random clip on one random source after a random delay.
/// </summary>
public class AudioChooseSideChooseClip: MonoBehaviour {

    public AudioSource[] sources;
    public AudioClip[] sounds;
    private WaitForSeconds delay;
    public float timeIntervalMin = 60.0f;
    public float timeIntervalMax = 60.0f;
    // Use this for initialization
    void OnEnable () {
        StartCoroutine(loop());
	}

    IEnumerator loop()
    {
        // The default min and max are equal, so the delay is 60 s exactly.
        delay = new WaitForSeconds(Random.Range(timeIntervalMin, timeIntervalMax));
        yield return delay;
        // Play a random sound on a random speaker, even if it's already playing a sound
        int randSource = Random.Range(0, sources.Length);
        int randClip = Random.Range(0, sounds.Length);
        sources[randSource].clip = sounds[randClip];
        sources[randSource].Play();
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

}

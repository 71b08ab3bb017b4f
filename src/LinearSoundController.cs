/*
 * Plays the SoundsToPlay clips one after another through the inherited PlaySound, waiting each
 * clip's length before starting the next; it can start automatically when onStart is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LinearSoundController : SoundController
{
    public AudioClip[] SoundsToPlay;
    public bool onStart;

    // Start is called before the first frame update
    public override void Start() {
        base.Start();
        if(onStart)
            Play();
    }

    public void Stop() {
        if(aSource)
            aSource.Stop();
    }

    public void Play() {
        // Each call starts a separate coroutine, so overlapping calls play their sequences side by
        // side.
        StartCoroutine(PlayLinearly());
    }

    private IEnumerator PlayLinearly() {
        foreach(AudioClip clip in SoundsToPlay) {
            PlaySound(clip);
            // The wait uses scaled time, so it follows Time.timeScale.
            yield return new WaitForSeconds(clip.length);
        }
    }
}

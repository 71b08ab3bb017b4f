/*
 * Repeatedly plays a random clip from SoundsToRepeat, waiting a random gap between timeMin and
 * timeMax seconds each time, with an optional separate random first delay. Each pass of repeat
 * waits, plays, then starts a fresh repeat, so StopAllCoroutines ends the chain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomizedRepeatingSoundController : SoundController {

    public float timeMin = 1f;
    public float timeMax = 1f;
    public AudioClip[] SoundsToRepeat;
    float time;
    public bool startOnEnable;
    /// <summary>
    /// With both bounds at -1, firstTime is -1, which is not above zero, so the first-delay branch
    /// is skipped.
    /// </summary>
    public float firstTimeMin = -1f;
    public float firstTimeMax = -1f;
    float firstTime;
    WaitForSeconds wait;
    /// <summary>
    /// Never reset, so after the first delay has run once, a later Trigger goes straight to the
    /// regular gap.
    /// </summary>
    bool firstDone;
    public override void Start() {
        base.Start();
    }

    void OnEnable() {
        if(startOnEnable) {
            Trigger();
        }
    }

    void OnDisable() {
        StopAllCoroutines();
    }

    public void Trigger() {
        firstTime = Random.Range(firstTimeMin, firstTimeMax);
        StopAllCoroutines();
        StartCoroutine(repeat());
    }

    IEnumerator repeat() {
        if(!firstDone && firstTime > 0) {
            yield return new WaitForSeconds(firstTime);
            PlayRandom(SoundsToRepeat);
            firstDone = true;
            StartCoroutine(repeat());
        } else {
            time = Random.Range(timeMin, timeMax);
            wait = new WaitForSeconds(time);
            yield return wait;
            PlayRandom(SoundsToRepeat);
            StartCoroutine(repeat());
        }
    }
}

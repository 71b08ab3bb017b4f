/*
 * Plays a random clip from SoundsToRepeat every time seconds, optionally after a one-off firstTime
 * delay. Each repeat coroutine waits, plays and starts the next one. The cached WaitForSeconds is
 * rebuilt whenever time may have changed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RepeatingSoundController : SoundController {

    public float time = 1f;
    public AudioClip[] SoundsToRepeat;
    public bool startOnEnable;
    public float firstTime = -1f;
    WaitForSeconds wait;
    bool firstDone;
    public override void Start() {
        base.Start();
        wait = new WaitForSeconds(time);
    }

    void OnEnable() {
        wait = new WaitForSeconds(time);
        if(startOnEnable) {
            Trigger();
        }
    }

    void OnDisable() {
        StopAllCoroutines();
    }

    public void Trigger() {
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
            yield return wait;
            PlayRandom(SoundsToRepeat);
            StartCoroutine(repeat());
        }
    }

    /// <summary>
    /// Changing the interval also stops the running chain, and repeating resumes only on the next
    /// Trigger.
    /// </summary>
    public void SetTime(float value) {
        time = value;
        StopAllCoroutines();
        wait = new WaitForSeconds(time);
    }
}

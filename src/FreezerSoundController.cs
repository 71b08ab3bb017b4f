/*
 * Plays a three-part machine sound: a startup clip, a looping main clip that begins exactly one
 * startup-clip length later, and a shutdown clip on demand. Shutdown clears isRunning and stops
 * the coroutine, so the loop never starts after shutdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FreezerSoundController : SoundController {

    public AudioClip startupAudioClip;
    public AudioClip mainLoopAudioClip;
    public AudioClip shutdownAudioClip;
    public bool startOnAwake = true;
    private bool isRunning;

    public override void Start() {
        base.Start();

        if(startOnAwake) {
            StartUp();
        }
    }
	
	void Update () {
		
	}

    public void StartUp() {
        isRunning = true;
        PlaySound(startupAudioClip);
        StartCoroutine(LoopSoundActivator());
    }

    public void Shutdown() {
        isRunning = false;
        StopAllCoroutines();
        PlaySound(shutdownAudioClip);
    }

    IEnumerator LoopSoundActivator() {
        // startupAudioClip must be assigned, because its length sets this delay.
        yield return new WaitForSeconds(startupAudioClip.length);
        if( isRunning ) {
            PlaySound(mainLoopAudioClip, true);
        }
    }
}

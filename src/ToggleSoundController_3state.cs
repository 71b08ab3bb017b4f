/*
 * Plays a random opening or closing sound, plus a third random impact sound. The impact sound can
 * use its own AudioSource, so it does not cut off an opening or closing clip.
 */
using UnityEngine;

public class ToggleSoundController_3state : SoundController {

    public AudioSource impactSource;
    public AudioClip[] openingSounds;
    public AudioClip[] closingSounds;
    public AudioClip[] impactSounds;

    public override void Start() {
        base.Start();
        aSource.loop = false;
        aSource.playOnAwake = false;
        // When no dedicated source is assigned, impact sounds share the main source.
        if(impactSource == null) {
            impactSource = aSource;
        }
    }
    public void PlayOpenSound() {
        PlayRandom(openingSounds);
    }

    public void PlayCloseSound() {
        PlayRandom(closingSounds);
    }

    public void PlayImpactSound() {
        if(impactSounds.Length > 0 && impactSource) {
            impactSource.clip = impactSounds[Random.Range(0, impactSounds.Length)];
            impactSource.Play();
        }
    }
}

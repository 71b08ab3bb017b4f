/*
 * Plays either the first clip or a random one from sounds, optionally looping, whenever the
 * component starts or is enabled. With oneTime set, the component disables itself after playing
 * and plays again only when re-enabled.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class LightSoundController : SoundController {
    public AudioClip[] sounds;
    public bool chooseAtRandom;
    public bool loop;
    public bool oneTime;

    public override void Start() {
        base.Start();
        ActivateSound();
    }

    void OnEnable() {
        ActivateSound();
    }

    void ActivateSound() {
        if(sounds.Length > 0 && aSource != null) {

            if(loop) {
                aSource.playOnAwake = true;
            }

            if(chooseAtRandom) {
                PlayRandom(sounds, loop);
            } else {
                PlaySound(sounds[0], loop);
            }

            if(oneTime) {
                this.enabled = false;
            }
        }        
    }
}

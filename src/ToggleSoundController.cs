/*
 * Plays a random opening or closing clip on the AudioSource, with looping switched off at Start.
 */
using UnityEngine;

public class ToggleSoundController : SoundController {

    public AudioClip[] openingSounds;
    public AudioClip[] closingSounds;

    public override void Start() {
        base.Start();
        aSource.loop = false;

    }
    public void PlayOpenSound() {
        PlayRandom(openingSounds);
    }

    public void PlayCloseSound() {
        PlayRandom(closingSounds);
    }
}

/*
 * Plays a chosen clip inside a mixer snapshot. It blends into the named snapshot, waits out the
 * blend, plays the clip, then blends back to the snapshot named Main.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class snapshotSoundController : SoundController
{
    public AudioClip[] sounds;
    public AudioMixer myMix;
    public string snapshot;
    public float transition = 0.3f;

    private int index;
    public void PlaySoundSnapshot(int i=0)
    {
        // Out-of-range indices are ignored silently.
        if (i < sounds.Length && i >= 0)
        {
            index = i;
            StartCoroutine(playWithSnap(index));
        }
    }

    IEnumerator playWithSnap(int index)
    {
        myMix.FindSnapshot(snapshot).TransitionTo(transition);
        // For a 0.3 s transition and a 2 s clip, the clip starts at 0.3 s and the return to Main
        // begins at 2.3 s.
        yield return new WaitForSeconds(transition);
        PlaySound(sounds[index], false);
        yield return new WaitForSeconds(sounds[index].length);
        myMix.FindSnapshot("Main").TransitionTo(transition);
    }
}

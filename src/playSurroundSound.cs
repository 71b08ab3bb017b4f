/*
 * After a delay, starts one clip on each of several AudioSources at once. Because triggered is
 * never cleared, later triggers do nothing once a playback has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class playSurroundSound : MonoBehaviour {

	public AudioSource[] asources;
    public AudioClip[] audioClips;
    public float delay;
    public bool TriggerOnEnable;
    bool triggered;

    void Start() {
	
	}
	
    void OnEnable() {
        if(TriggerOnEnable) {
            Trigger();
        }
    }

    public void Trigger() {
        if(!triggered) {
            StartCoroutine(actuallyTrigger());
        }
    }

	IEnumerator actuallyTrigger () {
        yield return new WaitForSeconds(delay);
		for(int a = 0; a < asources.Length; a++){
            // Sources beyond the clip count reuse the last clip, so four sources and two clips get
            // clips 0, 1, 1, 1.
            if(a < audioClips.Length) {
                asources[a].clip = audioClips[a];
            } else {
                asources[a].clip = audioClips[audioClips.Length-1];
            }
            asources[a].Play();
        }
        triggered= true;
	}
}

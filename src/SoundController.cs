/*
 * Base for the sound components: it caches the required AudioSource in Awake and plays one clip at
 * a time, with each PlaySound replacing the current one.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundController : MonoBehaviour {

    protected AudioSource aSource;

    public void Awake() {
        aSource = GetComponent<AudioSource>();
    }

    public virtual void Start() {
    }

    void Update() {

    }

    protected void PlayRandom(AudioClip[] clips, bool loop = false) {
        if(clips.Length > 0) {
            // Integer Random.Range excludes the upper bound, so three clips give index 0, 1 or 2.
            PlaySound(clips[Random.Range(0, clips.Length)], loop);
        }
    }
    
    protected void PlaySound(AudioClip clip, bool loop = false) {
        if(clip && aSource) {
            aSource.clip = clip;
            aSource.loop = loop;
            aSource.Play();
        }
    }
}

using UnityEngine;

/// <summary>
/// Removes a one-shot sound object once its clip has played.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundLength : MonoBehaviour
{
    void Start()
    {
        AudioSource source = GetComponent<AudioSource>();
        Destroy(gameObject, source.clip ? source.clip.length : 0f);
    }
}

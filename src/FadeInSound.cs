/*
 * Fades this object's AudioSource from its starting volume to targetVolume over duration seconds,
 * either automatically after delay or when Trigger is called.
 */
using System.Collections;
using UnityEngine;

public class FadeInSound : MonoBehaviour
{
    public float duration;
    public float targetVolume;
    AudioSource myAC;
    float originalVolume;
    float currentTime;

    public bool autoTrigger;
    private bool triggered;

    public float delay;

    void Start()
    {
        myAC = GetComponent<AudioSource>();
        // Every fade interpolates from this volume captured at start, even on later triggers.
        originalVolume = myAC.volume;

        if (autoTrigger)
        {
            StartCoroutine(wait());
        }
        else
        {
            // Disabling stops Update from running until Trigger enables the component again.
            enabled = false;
        }
    }

    void Update()
    {
        if (triggered)
        {
            currentTime += Time.deltaTime;
            if (currentTime > duration)
            {
                // Snaps to the exact target, then resets the timer and disables itself so Trigger
                // can run the fade again.
                myAC.volume = targetVolume;
                currentTime = 0;
                triggered = false;
                enabled = false;
                return;
            }
            // For example, with start volume 0, target 1 and duration 2, the volume is 0.5 after 1
            // s.
            myAC.volume = Mathf.Lerp(originalVolume, targetVolume, currentTime / duration);
        }
    }

    public void Trigger()
    {
        enabled = true;
        StartCoroutine(wait());
    }

    IEnumerator wait()
    {
        if (delay == 0)
        {
            triggered = true;
        }
        else
        {
            yield return new WaitForSeconds(delay);
            triggered = true;
        }
    }
}

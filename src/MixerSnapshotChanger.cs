/*
 * Each time the object is enabled, fades the mixer to the final snapshot, first passing through
 * the intermediate snapshot when its name is set and waiting for that fade to finish.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;

public class MixerSnapshotChanger : MonoBehaviour
{
    public AudioMixer myMix;
    public string finalSnapshot;
    public string intermediateSnapshot = string.Empty;
    public float interTransition = 1.5f;
    public float finalTransition = 1.5f;
    void OnEnable()
    {
        StartCoroutine(TransitionSnap());
    }

    IEnumerator TransitionSnap()
    {
        // An empty name skips the intermediate step and its wait.
        if (intermediateSnapshot != string.Empty)
        {
            myMix.FindSnapshot(intermediateSnapshot).TransitionTo(interTransition);
            yield return new WaitForSeconds(interTransition);
        }
        myMix.FindSnapshot(finalSnapshot).TransitionTo(finalTransition);
    }
}

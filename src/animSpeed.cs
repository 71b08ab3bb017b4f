/*
 * Sets the playback speed of the named clip on this object's Animation component once, at start.
 */
using UnityEngine;

public class animSpeed : MonoBehaviour {

    public float s = 0.2f;
    public string clipName = string.Empty;

    void Start() {
        gameObject.GetComponent<Animation>()[clipName].speed = s;
    }
}

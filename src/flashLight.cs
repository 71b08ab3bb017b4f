/*
 * Pressing F toggles the Light on this object; if there is no Light, the key does nothing.
 */
using UnityEngine;

public class flashLight : MonoBehaviour {


    Light fL;

    void Start() {
        fL = gameObject.GetComponent<Light>();
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.F) && fL != null) {
            fL.enabled = !fL.enabled;
        }
    }
}

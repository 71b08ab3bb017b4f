/*
 * Plays the footstep source while moving faster than 0.2 units per second, at most about once per
 * second.
 */
using UnityEngine;

public class footsteps : MonoBehaviour {

    public AudioSource a;
    CharacterController controller;
    float footstepTime = 1;

    void Start() {
        controller = gameObject.GetComponent<CharacterController>();
    }

    void Update() {
        if (controller.velocity.magnitude > 0.2f && !a.isPlaying && footstepTime <= 0) {
            a.Play();
            footstepTime = 1;
        }
        // The timer keeps falling below zero while standing still, so the first step after moving
        // plays at once.
        footstepTime -= Time.deltaTime;
    }
}

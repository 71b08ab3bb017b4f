/*
 * Forwards this object's enable and disable events, plus explicit OnTrigger calls, to UnityEvents
 * set in the inspector, so other objects can follow its state.
 */
using UnityEngine;
using UnityEngine.Events;

public class StatePropagator : MonoBehaviour {

    [System.Serializable]
    public class ButtonEvents {
        public UnityEvent OnEnable;
        public UnityEvent OnDisable;
        public UnityEvent OnTrigger;
    }

	public ButtonEvents events;

    void OnEnable() {
        events.OnEnable.Invoke();
    }

    void OnDisable() {
        events.OnDisable.Invoke();
    }

    public void OnTrigger() {
        events.OnTrigger.Invoke();
    }

    // Use this for initialization
    void Start () {
	
	}

}

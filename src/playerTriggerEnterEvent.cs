/*
 * Fires OnEnter only when the local player's FirstPersonController enters this trigger; other
 * players and other objects are ignored.
 */
using UnityEngine;
using UnityEngine.Events;

public class playerTriggerEnterEvent : MonoBehaviour
{
    public ButtonEvents events;

    [System.Serializable]
    public class ButtonEvents
    {
        public UnityEvent OnEnter;
    }
    private void OnTriggerEnter(Collider other)
    {
        // Looks only on the collider's own object, not its parents.
        FirstPersonController player = other.GetComponent<FirstPersonController>();
        if(player && player.isLocalPlayer)
        {
            events.OnEnter.Invoke();
        }
    }
}

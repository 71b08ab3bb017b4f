/*
 * Swaps items placed in a trigger zone for other objects when Trigger is called. The trigger
 * callbacks keep objectsInside as the VRTK interactable roots now inside the zone. Trigger matches
 * them against the rules, hides the first match, shows its reward and fires OnGive.
 */
using System.Collections.Generic;
using UnityEngine;
using VRTK;
using UnityEngine.Events;

public class ItemExchange : MonoBehaviour
{
    [System.Serializable]
    public class ExchangeRule
    {
        public GameObject LookingFor;
        public GameObject Giving;
        public UnityEvent OnGive;
    }

    List<GameObject> objectsInside;
    public ExchangeRule[] rules;

    // Start is called before the first frame update
    void Start()
    {
        objectsInside = new List<GameObject>();
    }

    public void Trigger()
    {
        // Objects are checked in entry order and rules in array order; at most one exchange
        // happens per call.
        foreach(GameObject g in objectsInside)
        {
            foreach(ExchangeRule r in rules)
            {
                if(r.LookingFor == g)
                {
                    objectsInside.Remove(g);
                    g.SetActive(false);
                    r.Giving.SetActive(true);
                    r.OnGive.Invoke();
                    // Returning right after Remove stops the foreach from moving on over the
                    // changed list.
                    return;
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        VRTK_InteractableObject interactable = other.gameObject.GetComponentInParent<VRTK_InteractableObject>();
        if (interactable != null)
        {
            // An object with several colliders fires an enter for each one, so this check adds it
            // only once.
            if (!objectsInside.Contains(interactable.gameObject))
            {
                objectsInside.Add(interactable.gameObject);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        VRTK_InteractableObject interactable = other.gameObject.GetComponentInParent<VRTK_InteractableObject>();
        if (interactable != null)
        {
            if (objectsInside.Contains(interactable.gameObject))
            {
                objectsInside.Remove(interactable.gameObject);
            }
        }
    }
}

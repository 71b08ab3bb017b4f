/*
 * A VRTK usable object that switches between two states, fires an event for each and can require
 * locks to be done first. StartUsing checks the locks, fires OnTrueState or OnFalsestate for the
 * current state, flips it, enables toEnable and toggles the networkSwitch. networkStartUsing
 * applies the same state change without the lock check or the network toggle.
 */
using UnityEngine;
using UnityEngine.Events;
using VRTK;

//Adds more functionality and some networking to VRTK switches

[RequireComponent(typeof(networkSwitch))]

public class interactableSwitch : VRTK_InteractableObject
{
    public interactableSwitch toEnable;
    networkSwitch netSw;

    public bool hasLock;
    public GameObject[] myLocks;
    IUnlockable[] myUnlockables;

    cakeslice.Outline myOutline;

    public ButtonEvents events;

    [System.Serializable]
    public class ButtonEvents
    {
        public UnityEvent OnPush;
        public UnityEvent OnTrueState;
        public UnityEvent OnFalsestate;
        public UnityEvent OnLocked;
    }

    /// <summary>
    /// Each use fires the event for this value and then flips it, so the first use fires
    /// OnTrueState.
    /// </summary>
    public bool state = true;

    // Start is called before the first frame update
    void Start()
    {
        netSw = GetComponent<networkSwitch>();
    }

    public override void StartTouching(VRTK_InteractTouch currentTouchingObject)
    {
        base.StartTouching(currentTouchingObject);

        if (!CustomHighlightBool)
        {
            return;
        }

        if (myOutline == null)
        {
            var childRenderer = GetComponentInChildren<Renderer>();
            if(childRenderer)
            {
                myOutline = childRenderer.gameObject.AddComponent<cakeslice.Outline>();
            }
            else
            {
                return;
            }
        }

        myOutline.toggleHighlight(true);
    }

    public override void StopTouching(VRTK_InteractTouch currentTouchingObject)
    {
        base.StopTouching(currentTouchingObject);

        if (!CustomHighlightBool)
        {
            return;
        }

        if (myOutline == null)
        {
            var childRenderer = GetComponentInChildren<Renderer>();
            if (childRenderer)
            {
                myOutline = childRenderer.gameObject.AddComponent<cakeslice.Outline>();
            }
            else
            {
                return;
            }
        }

        myOutline.toggleHighlight(false);
    }

    public override void StartUsing(VRTK_InteractUse usingObject)
    {
        if (hasLock)
        {
            // Once all locks pass, hasLock is cleared and they are never checked again.
            if (checkLocks())
            {
                hasLock = false;
            }
            else
            {
                events.OnLocked.Invoke();
                return;
            }
        }

        //gameobject World activation per room
        if (state)
        {
            events.OnTrueState.Invoke();
        }
        else
        {
            events.OnFalsestate.Invoke();
        }

        state = !state;
        if (toEnable != null)
        {
            toEnable.enabled = true;
        }

        //network burp activation, true and false states have their own events
        if (netSw)
        {
            netSw.toggle();
        }
        else
        {
            // Looked up again if Start has not set it yet.
            netSw = GetComponent<networkSwitch>();
            if (netSw)
                netSw.toggle();
        }

        events.OnPush.Invoke();
    }

    bool checkLocks()
    {
        if (!hasLock)
        {
            return true;
        }
        else
        {
            // Resolved on the first check; each lock object needs an IUnlockable on itself, not on
            // a child.
            if (myUnlockables == null)
            {
                myUnlockables = new IUnlockable[myLocks.Length];

                for (int i = 0; i < myLocks.Length; i++)
                {
                    myUnlockables[i] = myLocks[i].GetComponent<IUnlockable>();
                }
            }

            bool allDone = true;
            foreach (IUnlockable u in myUnlockables)
            {
                // An empty myLocks array passes.
                allDone = allDone && u.done(false);
            }
            return allDone;
        }
    }

    public void networkStartUsing()
    {
        // Clears the lock without checking it, and enables toEnable before the state event fires,
        // unlike StartUsing.
        if (hasLock)
        {
            hasLock = false;
        }

        if (toEnable != null)
        {
            toEnable.enabled = true;
        }

        if (state)
        {
            events.OnTrueState.Invoke();
        }
        else
        {
            events.OnFalsestate.Invoke();
        }

        state = !state;

        events.OnPush.Invoke();
    }

    public void Unlock()
    {
        hasLock = false;
        Debug.LogWarning("Unlock run on switch: " + name + ", is this intended?");
    }
}

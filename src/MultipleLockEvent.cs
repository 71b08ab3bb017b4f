/*
 * Fires OnPush once, waitTime seconds after a call to CheckUnlocked finds every listed lock done.
 * Start collects the IUnlockable from the children of each entry in myLocks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class MultipleLockEvent : MonoBehaviour
{
    public GameObject[] myLocks;
    private IUnlockable[] locks;
    public float waitTime;
    [System.Serializable]
    public class ButtonEvents
    {
        public UnityEvent OnPush;
    }
    public ButtonEvents events;
    bool used = false;

    void Start()
    {
        locks = new IUnlockable[myLocks.Length];
        for (int i = 0; i < myLocks.Length; i++)
        {
            locks[i] = myLocks[i].GetComponentInChildren<IUnlockable>();
        }
    }

    public void CheckUnlocked()
    {
        bool unlocked = true;
        foreach (IUnlockable l in locks)
        {
            if(!l.done(false))
            {
                unlocked = false;
                break;
            }
        }

        if (unlocked && !used)
        {
            // Set before the wait starts, so checks made during the delay can't start a second
            // coroutine.
            used = true;
            StartCoroutine(waitToRun());
        }
    }

    IEnumerator waitToRun()
    {
        yield return new WaitForSeconds(waitTime);
        events.OnPush.Invoke();
    }
}

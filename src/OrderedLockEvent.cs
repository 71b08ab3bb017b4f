/*
 * Checks that switch presses arrive in index order 0, 1, 2 and so on up to size. After the last
 * press it fires OnPush if every press matched, or fires OnFail a couple of frames later if any
 * did not.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class OrderedLockEvent : MonoBehaviour {
    public int size = 4;

    private int currentPressed;
    private bool currentAttemp = true;
    public ButtonEvents events;

    [System.Serializable]
    public class ButtonEvents
    {
        public UnityEvent OnPush;
        public UnityEvent OnFail;
    }
    private void Start()
    {
    }
    /// <summary>
    /// The expected index is the number of presses so far. With size 4, presses 0,1,2,3 invoke
    /// OnPush. Presses 0,2,2,3 clear currentAttemp on the second press but still count through the
    /// fourth before failing.
    /// </summary>
    public void switchPressed(int index)
    {
        if(currentPressed != index)
        {
            currentAttemp = false;
        }
        currentPressed++;
        if(currentPressed >= size)
        {
            if(currentAttemp)
            {
                events.OnPush.Invoke();
                currentPressed = 0;
            }
            else
            {
                StartCoroutine(waitforfail());
                currentPressed = 0;
                currentAttemp = true;
            }
        }
    }
    /// <summary>
    /// Starts only from the failure branch, which has already reset the counter and flag, so new
    /// presses are accepted while OnFail is pending.
    /// </summary>
    IEnumerator waitforfail()
    {
        yield return new WaitForEndOfFrame();
        // sound effects need some leniency
        yield return null;
        events.OnFail.Invoke();
    }
}

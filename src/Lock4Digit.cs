/*
 * A four-digit combination lock. Digits are entered in order with AddDigit and RemoveDigit, or set
 * directly with changeDigit, where -1 means empty, and every change notifies the registered
 * IUpdateCombination listeners. tryUnlock forwards the current combination to the networkLock
 * unless the call came from the network. It then compares the digits, read as a number, with
 * unlockComb and fires OnPush and LateOnPush on success or OnFail otherwise. With oneUse, a
 * success blocks further entry and unlocking. Hints are localization keys, translated on every
 * language change and handed out one more per getHint call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


[RequireComponent(typeof(networkLock))]
public class Lock4Digit : MonoBehaviour, IUnlockable
{
    /// <summary>
    /// Compared as an integer, so a combination with leading zeros such as 0042 matches 42.
    /// </summary>
    public int unlockComb;
    public string[] hints;
    private string[] hintsActualValues;
    private int hintCounter;
    private int[] currComb;
    private bool used;

    private int currentIndex;

    private networkLock networkScript;

    private string DEFAULT_MSG;

    [System.Serializable]
    public class ButtonEvents
    {
        public UnityEvent OnPush;
        public UnityEvent LateOnPush;
        public UnityEvent OnFail;
    }

    public ButtonEvents events;

    public bool oneUse = true;

    /// <summary>
    /// Also serves as the digit count: it sizes the combination array and bounds every index.
    /// </summary>
    int lockID = 4;

    private List<IUpdateCombination> onChangeObjects;

    // Start is called before the first frame update
    void Awake()
    {
        hintsActualValues = new string[hints.Length];
        onChangeObjects = new List<IUpdateCombination>();
        networkScript = GetComponent<networkLock>();
    }

    void Start()
    {
        // Created in Start with every digit -1 (empty).
        currComb = new int[lockID];
        for (int i = 0; i < currComb.Length; i++)
        {
            currComb[i] = -1;
        }

        if (Singleton<LocalizationManager>.instance)
        {
            Singleton<LocalizationManager>.instance.myEvents.OnChange.AddListener(UpdateContents);
            UpdateContents();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }



    public void changeDigit(int index, int value)
    {
        // Accepts -1 (clear) through 9 at indices 0 to 3; anything else is ignored without
        // notifying listeners.
        if (value < -1 || value >= 10 || index < 0 || index >= lockID)
            return;
        currComb[index] = value;
        for (int i = 0; i < onChangeObjects.Count; i++)
        {
            onChangeObjects[i].updateCombination();
        }

    }

    public bool tryUnlock(bool networkUse = false)
    {
        if (oneUse && used)
            return false;
        // Calls from the network pass true and skip forwarding, so the combination isn't sent back
        // out.
        if (!networkUse)
        {
            if (networkScript == null)
            {
                networkScript = GetComponent<networkLock>();
            }
            networkScript.onUse(currComb);
        }
        // Empty digits count as 0: [4,2,-1,-1] reads 4200, and [-1,-1,4,2] reads 42.
        int result = Mathf.Max(currComb[0], 0) * 1000
            + Mathf.Max(currComb[1], 0) * 100 + Mathf.Max(currComb[2], 0) * 10 + Mathf.Max(currComb[3], 0);
        bool correct = result == unlockComb;
        if (correct)
        {
            events.OnPush.Invoke();
            events.LateOnPush.Invoke();
            used = true;
            // Listeners are notified after used is set, so done() already reports true when they
            // run.
            for (int i = 0; i < onChangeObjects.Count; i++)
            {
                onChangeObjects[i].updateCombination();
            }
        }
        else
        {
            events.OnFail.Invoke();
        }
        return correct;
    }

    public void Unlock()
    {
        tryUnlock();
    }

    /// <summary>
    /// fromHints is ignored; the result is false whenever oneUse is off.
    /// </summary>
    public bool done(bool fromHints = false)
    {
        return oneUse && used;
    }

    public int getLockId()
    {
        return lockID;
    }

    public int[] getCurrCombination()
    {
        // Returns the live array rather than a copy, so writes by a caller change the lock's
        // state.
        return currComb;
    }


    /// <summary>
    /// Creates the list if it is null, so registration also works before Awake has run.
    /// </summary>
    public void addOnChange(IUpdateCombination obj)
    {
        if (onChangeObjects != null)
            onChangeObjects.Add(obj);
        else
        {
            onChangeObjects = new List<IUpdateCombination>();
            onChangeObjects.Add(obj);
        }
    }

    public string getHint()
    {
        if (hints.Length < 1)
        {
            return DEFAULT_MSG;
        }
        else
        {
            // The counter stops at the number of hints: with 3 hints, successive calls return
            // hints 1, 2, 3, 3, 3.
            if (hintCounter < hints.Length)
                hintCounter++;
        }
        return hintsActualValues[hintCounter - 1];
    }

    private void UpdateContents()
    {
        DEFAULT_MSG = Singleton<LocalizationManager>.instance.GetLocalizedValue("Room.Hints.Default");
        for (int i = 0; i < hints.Length; i++)
        {
            hintsActualValues[i] = Singleton<LocalizationManager>.instance.GetLocalizedValue(hints[i]);
        }
    }

    void OnDestroy()
    {
        if (Singleton<LocalizationManager>.instance)
            Singleton<LocalizationManager>.instance.myEvents.OnChange.RemoveListener(UpdateContents);
    }

    public void AddDigit(int digit)
    {
        if (oneUse && used)
            return;
        // currentIndex moves one per digit; once four digits are entered, more are ignored until
        // RemoveDigit.
        if (currentIndex < lockID)
        {
            changeDigit(currentIndex, digit);
            currentIndex++;
        }

    }

    public void RemoveDigit()
    {
        if (oneUse && used)
            return;
        if (currentIndex > 0)
        {
            currentIndex--;
            changeDigit(currentIndex, -1);
        }
    }

    public void ForceFail()
    {
        // Sends an all-empty combination over the network and fires OnFail without checking the
        // digits.
        networkScript.onUse(new int[] { -1, -1, -1, -1 });
        events.OnFail.Invoke();
    }

    public void ForceZeroUnlock()
    {
        // A new int array is all zeros, so Unlock forwards zeros to networkLock and succeeds only
        // if unlockComb is 0; currentIndex is left unchanged.
        currComb = new int[lockID];
        Unlock();
    }

    public void addOnSolved(UnityAction call)
    {
        // Registered on OnPush, which fires on each successful unlock.
        events.OnPush.AddListener(call);
    }

}

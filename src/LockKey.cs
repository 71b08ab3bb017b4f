/*
 * A lock that opens when one of its configured key objects is used on it or enters its trigger
 * collider. Each attempt is reported through networkKeyLock with a rule index, or -1 for a miss.
 * Each KeyRule pairs a key with an effect: seat the key in a slot, activate or deactivate another
 * object, or nothing for StayOn; fake rules fire OnFakeKey instead of OnPush. networkUnlock
 * replays an index by calling takeKey, or fires OnFail for -1. With hasFakes the lock can be
 * re-keyed, and done holds only while a non-fake key sits in its slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using VRTK;
using cakeslice;

/// <summary>
/// Start fetches the networkKeyLock that relays attempts, and the Collider is what OnTriggerEnter
/// reacts to.
/// </summary>
[RequireComponent(typeof(networkKeyLock))]
[RequireComponent(typeof(Collider))]
public class LockKey : VRTK_InteractableObject, IUnlockable
{
    // Implementation Details

    public enum KeyType { MoveTo, Activate, Deactivate, StayOn };
    [System.Serializable]
    public class KeyRule
    {
        /// <summary>
        /// A fake rule still seats its key and notifies, but raises OnFakeKey, and with hasFakes
        /// set it keeps done false.
        /// </summary>
        public bool fake = false;
        public GameObject Key;
        public GameObject OtherObj;
        public KeyType myType;
        /// <summary>
        /// Honoured only when hasFakes is off; the key is then deactivated after use.
        /// </summary>
        public bool destroyKey = false;
    }
    [System.Serializable]
    public class ButtonEvents
    {
        public UnityEvent OnPush;
        public UnityEvent OnFakeKey;
        public UnityEvent OnFail;

    }
    public KeyRule[] myRules;
    public GameObject[] myKeys;

    public string[] hints;
    private string[] hintsActualValues;
    /// <summary>
    /// Counts hints handed out; it stops at hints.Length, so the last hint repeats.
    /// </summary>
    private int hintCounter = 0;

    /// <summary>
    /// Set once a rule fires. Without hasFakes it blocks every later attempt; with hasFakes it is
    /// cleared again once the previous key has left its slot.
    /// </summary>
    bool used = false;
    /// <summary>
    /// Rule of the most recently accepted key; done and the reuse checks look at where its key
    /// sits.
    /// </summary>
    private KeyRule ActiveRule;
    private string DEFAULT_MSG = "";
    /// <summary>
    /// Lets the lock be re-keyed, so a fake key can be swapped for the real one.
    /// </summary>
    public bool hasFakes;

    networkKeyLock networkScript;

    /// <summary>
    /// Cleared when no child Renderer exists, so later touches skip the outline lookup.
    /// </summary>
    bool hasRenderer = true;
    cakeslice.Outline myOutline;

    // Inspector Fields
    public ButtonEvents events;
    public Transform keyholeTransform;
    public bool NoVRCollision;

    private void Start()
    {
        // my own network script (needed for interact via IUnlockable called through network)
        networkScript = GetComponent<networkKeyLock>();

        // Sized to match hints before UpdateContents writes into it.
        hintsActualValues = new string[hints.Length];
        if (keyholeTransform == null)
        {
            keyholeTransform = transform;
        }

        if (LocalizationManager.instance)
        {
			// Re-localizes the hints whenever the language changes; OnDestroy removes this
			// listener.
			LocalizationManager.instance.myEvents.OnChange.AddListener(UpdateContents);
            UpdateContents();
        }
    }

    /// <summary>
    /// Set by Unlock; done honours it only when called with fromHints true.
    /// </summary>
    bool forceUnlocked = false;

    public override void StartTouching(VRTK_InteractTouch currentTouchingObject)
    {
        base.StartTouching(currentTouchingObject);
        if (CustomHighlightBool)
        {

            if (hasRenderer)
            {
                if(myOutline == null)
                {
                    Renderer re = GetComponentInChildren<Renderer>();
                    if (re)
                    {
                        // The outline is added on the first touch to the first child Renderer
                        // found and reused afterwards.
                        myOutline = (re.gameObject.AddComponent<Outline>() as Outline);
                    }
                    else
                    {
                        hasRenderer = false;
                        return;
                    }
                }
            myOutline.toggleHighlight(true);
            }
			
        }

    }

    public override void StopTouching(VRTK_InteractTouch currentTouchingObject)
    {
        base.StopTouching(currentTouchingObject);
		
        if (CustomHighlightBool)
        {
			if (hasRenderer)
			{
                if (myOutline == null)
                {
                    Renderer re = GetComponentInChildren<Renderer>();
                    if (re)
                    {
                        myOutline = (re.gameObject.AddComponent<Outline>() as Outline);
                    }
                    else
                    {
                        hasRenderer = false;
                        return;
                    }
                }
				myOutline.toggleHighlight(false);
			}
        }

    }

    public override void StartUsing(VRTK_InteractUse currentUsing)
    {
        GameObject objToUse = currentUsing.gameObject;

        // Once a key has been taken, further use is ignored unless hasFakes allows replacing it.
        if (!used || hasFakes)
        {
            // check to see if item used on lock is a key
            VRTK_InteractableObject[] usables = objToUse.GetComponentsInChildren<VRTK_InteractableObject>();

            for (int i = 0; i < usables.Length; i++)
            {
                foreach (KeyRule key in myRules)
                {
                    if (usables[i].gameObject == key.Key)
                    {
                        takeKey(usables[i].gameObject);
                        return;
                    }
                }
            }

            // if not report an incorrect unlock
            events.OnFail.Invoke();

            // Index -1 marks a failed attempt; networkUnlock turns it back into OnFail.
            int[] irrelevant = new int[1];
            irrelevant[0] = -1;
            if (networkScript == null)
            {
                networkScript = GetComponent<networkKeyLock>();
            }
            networkScript.onUse(irrelevant);
        }
    }

    IEnumerator MoveToAtEndOfFrame(KeyRule rule)
    {
        // Waits one frame before seating the key, which OnTriggerEnter has already released with
        // ForceStopInteracting.
        yield return 0;
        //move to position
        if (rule.OtherObj != null)
        {
            // Parenting to the slot is what done and the reuse checks test for.
            rule.Key.transform.parent = rule.OtherObj.transform;
            rule.Key.transform.position = rule.OtherObj.transform.position;
            rule.Key.transform.rotation = rule.OtherObj.transform.rotation;   
			//Fix for the 'key falls before actually fitting in place', but will also make it slightly harder
			rule.Key.GetComponentInChildren<Rigidbody>().isKinematic = true;
        }

        if (rule.fake)
        {
            events.OnFakeKey.Invoke();
        }
        else
        {
            events.OnPush.Invoke();
        }
    }

    /// <summary>
    /// Applies the rule whose Key is the given object: sends its index through networkScript, marks
    /// the lock used, performs the effect and fires OnFakeKey or OnPush. Both StartUsing and
    /// networkUnlock come through here, so a replayed index is sent through onUse again.
    /// </summary>
    void takeKey(GameObject key)
    {
        if (!used || hasFakes)
        {
            if (used)
            {
                // If the previous key has been pulled out of its slot, or its rule has no slot, the
                // lock resets so this key can take its place; while it still sits there, nothing happens.
                if (ActiveRule.OtherObj == null || ActiveRule.Key.transform.parent != ActiveRule.OtherObj.transform)
                {
                    ActiveRule = null;
                    used = false;
                }
                else{
                    // Don't take again if there isn't a another key to take in -fake mode
                    return;
                }
            }

            // This is the rule to go through
            KeyRule Selected = null;
            // Position of the match in myRules; this is the number networkUnlock receives on other
            // clients.
            int index = 0;

            // go through all the rules and find the one that matches the key we're using
            foreach (KeyRule rule in myRules)
            {
                if (key == rule.Key)
                {
                    Selected = rule;
                    break;
                }
                index++;
            }

            // Force player out of hand only if we are going to move the object
            if (Selected.myType != KeyType.StayOn)
            {
                // Releases the key from the first-person player's hand, looked up on the main
                // camera's parent, before the key is moved.
                FirstPersonController OurPlayer = Camera.main.transform.parent.GetComponent<FirstPersonController>();
                if (OurPlayer)
                {
                    OurPlayer.ForceRelease();
                }    
            }

            // activate
            if (Selected != null)
            {
                ActiveRule = Selected;
                int[] use = new int[1];
                use[0] = index;
                if (networkScript == null)
                {
                    networkScript = GetComponent<networkKeyLock>();
                }
                networkScript.onUse(use);

                used = true;

                // With hasFakes every rule seats its key in OtherObj, whatever its type, so the
                // key can be pulled out and swapped later.
                if (Selected.myType == KeyType.MoveTo || hasFakes)
                {
                    if (Selected.OtherObj != null)
                    {
                        //move to position
                        key.transform.parent = Selected.OtherObj.transform;
                        key.transform.position = Selected.OtherObj.transform.position;
                        key.transform.rotation = Selected.OtherObj.transform.rotation;
						//Fix for the 'key falls before actually fitting in place', but will also make it slightly harder
						key.GetComponentInChildren<Rigidbody>().isKinematic = true;
                    }
                }
                else if (Selected.myType == KeyType.Deactivate)
                {
                    if (Selected.OtherObj != null)
                    {
                        //deactivate
                        Selected.OtherObj.SetActive(false);
                    }
                }
                else if (Selected.myType == KeyType.Activate)
                {
                    if (Selected.OtherObj != null)
                    {
                        //activate
                        Selected.OtherObj.SetActive(true);
                    }
                }

                // With hasFakes the key stays active so it can be removed from the slot again.
                if (Selected.destroyKey && !hasFakes)
                {
                    key.SetActive(false);
                }

                VRTK_InteractableObject temp_grab_script = key.GetComponentInChildren<VRTK_InteractableObject>();
                if (temp_grab_script)
                    temp_grab_script.isDirty = false;

                //Invoke Button Events
                if (Selected.fake)
                {
                    events.OnFakeKey.Invoke();
                }
                else
                {
                    events.OnPush.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Replays a rule index: -1 fires OnFail, other out-of-range values are dropped, and anything
    /// else goes through takeKey; with 3 rules, 2 takes myRules[2].Key.
    /// </summary>
    public void networkUnlock(int ruleIndex)
    {
        if (ruleIndex == -1)
        {
            events.OnFail.Invoke();
            return;
        }

        if (ruleIndex < 0 || ruleIndex >= myRules.Length)
        {
            return;
        }

        takeKey(myRules[ruleIndex].Key);
    }

    /// <summary>
    /// Same matching as takeKey, but for a key pushed into the collider. It runs its own effects
    /// and seats keys one frame later through MoveToAtEndOfFrame.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (!used || hasFakes)
        {

            if (used)
            {
                // Unlike takeKey, only used is cleared here and ActiveRule keeps the old rule
                // until a new key matches.
                if (ActiveRule.OtherObj == null || ActiveRule.Key.transform.parent != ActiveRule.OtherObj.transform)
                {
                    used = false;
                }
                else
                {
                    return;
                }
            }

            // check to see if item used on lock is a key
            VRTK_InteractableObject maybeKey = other.gameObject.GetComponentInParent<VRTK_InteractableObject>();
            KeyRule Selected = null;

            if (maybeKey != null)
            {
                int index = 0;
                // go through all the rules and find the one that matches the key we're using
                foreach (KeyRule rule in myRules)
                {
                    if (maybeKey.gameObject == rule.Key)
                    {
                        Selected = rule;
                        break;
                    }
                    index++;
                }

                if (Selected != null)
                {
                    // Ignore when we have a player moving that can't hold
                    FirstPersonController player = Camera.main.transform.parent.GetComponent<FirstPersonController>();
                    // While a FirstPersonController is present, contact is ignored unless
                    // NoVRCollision is set, so those players fit keys through StartUsing.
                    if (player && !NoVRCollision)
                    {
                        return;
                    }

                    // Drops the key from whatever holds it before it is seated.
                    maybeKey.ForceStopInteracting();

                    // activate
                    int[] use = new int[1];
                    use[0] = index;
                    if (networkScript == null)
                    {
                        networkScript = GetComponent<networkKeyLock>();
                    }
                    networkScript.onUse(use);

                    ActiveRule = Selected;
                    used = true;
                    if (Selected.myType == KeyType.MoveTo || hasFakes)
                    {
                        if (Selected.OtherObj != null)
                        {
                            // The coroutine fires the events after seating, so the branches below
                            // cover only rules without a slot.
                            StartCoroutine(MoveToAtEndOfFrame(Selected));
                        }
                        else if (Selected.fake)
                        {
                            events.OnFakeKey.Invoke();
                        }
                        else
                        {
                            events.OnPush.Invoke();
                        }
                    }
                    else if (Selected.myType == KeyType.Deactivate)
                    {
                        if (Selected.OtherObj != null)
                        {
                            //deactivate
                            Selected.OtherObj.SetActive(false);
                        }
                        if (Selected.fake)
                        {
                            events.OnFakeKey.Invoke();
                        }
                        else
                        {
                            events.OnPush.Invoke();
                        }
                    }
                    else
                    {
                        // StayOn rules land here as well and only fire the events.
                        if (Selected.OtherObj != null && Selected.myType == KeyType.Activate)
                        {
                            //activate
                            Selected.OtherObj.SetActive(true);
                        }
                        if (Selected.fake)
                        {
                            events.OnFakeKey.Invoke();
                        }
                        else
                        {
                            events.OnPush.Invoke();
                        }
                    }

                    if (Selected.destroyKey && !hasFakes)
                    {
                        maybeKey.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    // Tip
    public string getHint()
    {
        // With no hints, the localized default message is returned.
        if (hints.Length < 1)
        {
            return DEFAULT_MSG;
        }

        // From 0th element to nth element per hint request
        if (hintCounter < hints.Length)
        {
            // With 3 hints, successive calls return hints 0, 1 and 2, then 2 again.
            ++hintCounter;
        }
        return LocalizationManager.instance.GetLocalizedValue(hints[hintCounter - 1]);
    }

    public void Unlock()
    {
        // Only affects done when it is called with fromHints true.
        forceUnlocked = true;
    }

    // IUnlockable
    public bool tryUnlock(bool networkUse = false)
    {
        // The IUnlockable members below are stubs for a key lock: no combination, no digits, and a
        // fixed id of 1.
        return false;
    }

    public void changeDigit(int index, int value)
    {
    }

    public int getLockId()
    {
        return 1;
    }

    public int[] getCurrCombination()
    {
        return null;
    }

    public void addOnChange(IUpdateCombination obj)
    {
    }

    /// <summary>
    /// Without hasFakes this is just used, or a forced unlock asked for from hints. With hasFakes,
    /// the active rule must be non-fake and its key still parented to OtherObj, so pulling the real
    /// key out of its slot makes this false again.
    /// </summary>
    public bool done(bool fromHints = false)
    {
        bool footprint = true;
        if (hasFakes)
        {
            if (ActiveRule != null)
            {
                footprint = !(ActiveRule.fake);
                // A rule without OtherObj cannot be checked for placement, so only its fake flag counts.
                if (ActiveRule.OtherObj == null)
                {
                    Debug.LogWarning(name + " has fake keys but a rule doen't have OtherObj set");
                }
                else if (ActiveRule.Key.transform.parent != ActiveRule.OtherObj.transform)
                {
                    footprint = false;
                }
            }
            else
            {
                footprint = false;
            }
        }

        return ((used && footprint) || (forceUnlocked && fromHints));
    }

    public void UpdateContents()
    {
        // Refreshes the default message and every hint in the current language.
        DEFAULT_MSG = LocalizationManager.instance.GetLocalizedValue("Room.Hints.Default");

        for (int i = 0; i < hints.Length; i++)
        {
            hintsActualValues[i] = LocalizationManager.instance.GetLocalizedValue(hints[i]);
        }
    }

    void OnDestroy()
    {
        if (LocalizationManager.instance)
        {
            LocalizationManager.instance.myEvents.OnChange.RemoveListener(UpdateContents);
        }
    }

    /// <summary>
    /// Hooks onto OnPush, so the callback runs each time a non-fake key is accepted, including
    /// replays from the network, and can run more than once with hasFakes.
    /// </summary>
    public void addOnSolved(UnityAction call)
    {
        events.OnPush.AddListener(call);
    }
}

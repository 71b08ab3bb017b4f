/*
 * Extends VRTK grabbing with networking, outlines and a return to the starting pose. Grabs and
 * releases, in VR or without, are sent to networkGrabbable along with which hand held the item.
 * releaseWasNetworkReset keeps a release caused by forceReset from being sent again. Entering a
 * resetSpace trigger or calling forceReset puts the item back at its recorded pose or under
 * resetHere and stops its motion.
 */
using UnityEngine;
using UnityEngine.Events;
using VRTK;
using Steamworks;

//Handles grabbing objects

[RequireComponent(typeof(networkGrabbable))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(VRTK.GrabAttachMechanics.VRTK_ChildOfControllerGrabAttach))]
[RequireComponent(typeof(VRTK.SecondaryControllerGrabActions.VRTK_SwapControllerGrabAction))]

public class interactableObjectNetwork : VRTK_InteractableObject
{
    networkGrabbable networkScript;
    /// <summary>
    /// Recorded in Awake, before anything can move the item.
    /// </summary>
    Vector3 originalPosition;//fall checker
    Quaternion originalRotation;//also fall checkker

    public bool freezeRigidbody = true;
    Rigidbody rb;

    public bool showTipOnFall = false;

    /// <summary>
    /// When set, resets move the item to resetHere and parent it there, so resetHere must be
    /// assigned.
    /// </summary>
    public bool resetUnderTransform = false;
    public Transform resetHere;

    cakeslice.Outline[] myOutline;

    /// <summary>
    /// Set by forceReset when it releases a held item; the next Ungrabbed or NoVRUngrabbed clears
    /// it instead of sending a release.
    /// </summary>
    bool releaseWasNetworkReset = false;

    public UnityEvent OnPickUp;

    void Awake()
    {
        networkScript = GetComponent<networkGrabbable>();
        rb = GetComponent<Rigidbody>();
        originalPosition = transform.position;
        originalRotation = transform.rotation;
        base.Awake();

        isDirty = true;
    }

    public override void StartTouching(VRTK_InteractTouch currentTouchingObject)
    {
        base.StartTouching(currentTouchingObject);

        if (!CustomHighlightBool)
        {
            return;
        }

        // Outlines are created once, one for each child renderer, on whichever touch event comes
        // first.
        if (myOutline == null)
        {
            var renObjs = GetComponentsInChildren<Renderer>();
            myOutline = new cakeslice.Outline[renObjs.Length];
            for(int i = 0; i < renObjs.Length; i++)
            {
                myOutline[i] = renObjs[i].gameObject.AddComponent<cakeslice.Outline>();
            }
        }

        foreach (var o in myOutline)
        {
            o.toggleHighlight(true);
        }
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
            // Same one-time creation as in StartTouching, in case a stop is the first touch event
            // seen.
            var renObjs = GetComponentsInChildren<Renderer>();
            myOutline = new cakeslice.Outline[renObjs.Length];
            for (int i = 0; i < renObjs.Length; i++)
            {
                myOutline[i] = renObjs[i].gameObject.AddComponent<cakeslice.Outline>();
            }
        }

        foreach (var o in myOutline)
        {
            o.toggleHighlight(false);
        }
    }

     public override void Grabbed(VRTK_InteractGrab currentGrabbing)
    {
        // A new grab clears any leftover reset flag.
        releaseWasNetworkReset = false;
        GameObject grabbingObject = currentGrabbing.gameObject;
        if (grabbingObject)
        {
            var control = grabbingObject.GetComponentInChildren<controllerAnimations>();
            if (control)
            {
                control.Grab();
            }
        }

        base.Grabbed(currentGrabbing);

        rb.isKinematic = false;
        // The grabbing object must have a handFinder child for the left/right flag.
        networkScript.sendGrab(grabbingObject, grabbingObject.GetComponentInChildren<handFinder>().isLeft);

        if (Room1AchievementController.instance)
        {
            Room1AchievementController.instance.checkIfLore(gameObject);
        }

        OnPickUp.Invoke();
    }

    public override void Ungrabbed(VRTK_InteractGrab previousGrabbing)
    {
        GameObject releasingObject = previousGrabbing.gameObject;

        base.Ungrabbed(previousGrabbing);

        // This release came from forceReset, so only the flag is cleared and nothing is sent.
        if (releaseWasNetworkReset)
        {
            releaseWasNetworkReset = false;
        }
        else
        {
            rb.isKinematic = false;
            transform.parent = null;
            networkScript.sendRelease(releasingObject, releasingObject.GetComponentInChildren<handFinder>().isLeft);
        }
    }

    public override void NoVRGrabbed(GameObject holder)
    {
        releaseWasNetworkReset = false;
        networkScript.sendGrab(holder, false);
        // Without VR the item is carried kinematic with gravity off; NoVRUngrabbed turns both back
        // on.
        rb.isKinematic = true;
        rb.useGravity = false;

        if (Room1AchievementController.instance)
        {
            Room1AchievementController.instance.checkIfLore(gameObject);
        }

        OnPickUp.Invoke();
    }

    public override void NoVRUngrabbed(GameObject holder)
    {
        if (releaseWasNetworkReset)
        {
            releaseWasNetworkReset = false;
        }
        else
        {
            transform.parent = null;
            rb.isKinematic = false;
            rb.useGravity = true;
            networkScript.sendRelease(holder, false);
        }
    }

    //if you fall outside of boundaries, make sure item goes back
    private void OnTriggerEnter(Collider other)
    {
        // On falling into a resetSpace trigger, any holder is made to release, the item goes back
        // to its start pose or resetHere, and the new transform is sent.
        if (other.CompareTag("resetSpace"))
        {
            playerWrapper c = GetComponentInParent<playerWrapper>();
            if (c)
            {
                networkScript.forceRelease(c);
            }

            transform.position = originalPosition;
            transform.rotation = originalRotation;
            transform.parent = null;

            // Replaces the original pose that was just applied.
            if (resetUnderTransform)
            {
                transform.position = resetHere.position;
                transform.rotation = resetHere.rotation;
                transform.parent = resetHere;
            }

            // Velocities are zeroed so the item does not keep its fall speed after the reset.
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;

            if (networkScript)
            {
                networkScript.sendTrasform();
            }

            // The tip is shown only on the first fall, because the flag is cleared here.
            if (showTipOnFall)
            {
                showTipOnFall = false;
                GameManager.instance.onGameTip(LocalizationManager.instance.GetLocalizedValue("TutorialManager.NoVR.LostItems"));
            }
        }
    }

    public override void forceReset(bool networked = false)
    {
        playerWrapper c = GetComponentInParent<playerWrapper>();
        if (c)
        {
            // Set before forceRelease so that an ungrab handler run after it clears the flag
            // instead of sending a release.
            releaseWasNetworkReset = true;
            networkScript.forceRelease(c);
        }

        transform.position = originalPosition;
        transform.rotation = originalRotation;
        transform.parent = null;

        if (resetUnderTransform)
        {
            transform.position = resetHere.position;
            transform.rotation = resetHere.rotation;
            transform.parent = resetHere;
        }

        // A frozen item stays in place until grabbed, when Grabbed turns isKinematic off again.
        if (freezeRigidbody)
        {
            rb.isKinematic = true;
            rb.useGravity = false;
        }
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;

        // With networked true the reset is applied only here; otherwise networkScript.resetItem is
        // called as well.
        if (networkScript && !networked)
        {
            networkScript.resetItem();
        }

        isDirty = true;
    }
}

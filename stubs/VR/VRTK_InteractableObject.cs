// Stand-in for VRTK's interactable object (library not available here): the touch/grab/use hooks
// src/ overrides, driven by VRTK_InteractTouch/Grab/Use, plus the game's own additions
// (isDirty, networkGrabbed, CustomHighlightBool, NoVRGrabbed/NoVRUngrabbed, forceReset).
using System.Collections.Generic;
using UnityEngine;
using VRTK.Highlighters;

namespace VRTK
{
    public class VRTK_InteractableObject : MonoBehaviour
    {
        public bool isGrabbable;
        public bool isUsable;
        public bool CustomHighlightBool = true;
        public bool isDirty;
        public bool networkGrabbed;

        // Set by the hooks below and by the interactors (src overrides do not always call base).
        internal readonly List<VRTK_InteractTouch> touching = new List<VRTK_InteractTouch>();
        internal VRTK_InteractGrab grabbing;
        internal VRTK_InteractUse usingBy;
        GameObject noVRHolder;
        Transform parentBeforeGrab;
        bool highlighted;

        /// <summary>
        /// Both are empty in this stub, whereas VRTK's interactable does its own setup in Awake and
        /// per-frame checks in Update.
        /// </summary>
        protected virtual void Awake() { }
        protected virtual void Update() { }

        public virtual void StartTouching(VRTK_InteractTouch currentTouchingObject)
        {
            // Only the touching list changes here; VRTK's hook also raises its
            // InteractableObjectTouched event for listeners.
            if (!touching.Contains(currentTouchingObject)) touching.Add(currentTouchingObject);
        }

        public virtual void StopTouching(VRTK_InteractTouch previousTouchingObject)
        {
            touching.Remove(previousTouchingObject);
        }

        // Held like a child-of-controller grab attach: parented to the controller until released.
        public virtual void Grabbed(VRTK_InteractGrab currentGrabbingObject)
        {
            grabbing = currentGrabbingObject;
            parentBeforeGrab = transform.parent;
            transform.SetParent(currentGrabbingObject.transform, true);
        }

        public virtual void Ungrabbed(VRTK_InteractGrab previousGrabbingObject)
        {
            grabbing = null;
            if (transform.parent == previousGrabbingObject.transform) transform.SetParent(parentBeforeGrab, true);
        }

        public virtual void StartUsing(VRTK_InteractUse currentUsingObject) { usingBy = currentUsingObject; }
        public virtual void StopUsing(VRTK_InteractUse previousUsingObject) { usingBy = null; }

        public virtual void NoVRGrabbed(GameObject holder) { noVRHolder = holder; }
        public virtual void NoVRUngrabbed(GameObject holder) { noVRHolder = null; }

        public virtual void forceReset(bool networked = false) { ForceStopInteracting(); }

        public bool IsGrabbed() { return grabbing != null || noVRHolder != null; }

        // Drops every controller touching, grabbing or using this object.
        public void ForceStopInteracting()
        {
            var g = grabbing;
            if (g != null)
            {
                if (g.GetGrabbedObject() == gameObject) g.ForceRelease();
                else Ungrabbed(g);
            }
            var u = usingBy;
            if (u != null)
            {
                if (u.GetUsingObject() == gameObject) u.AttemptStopUse();
                else StopUsing(u);
            }
            foreach (var t in touching.ToArray())
            {
                if (t == null) continue;
                if (t.GetTouchedObject() == gameObject) t.ForceStopTouching();
                else StopTouching(t);
            }
            grabbing = null;
            usingBy = null;
            touching.Clear();
        }

        public virtual void ToggleHighlight(bool toggle)
        {
            highlighted = toggle;
            var hl = GetComponent<VRTK_BaseHighlighter>();
            if (hl == null) return;
            if (toggle) hl.Highlight();
            else hl.Unhighlight();
        }
    }
}

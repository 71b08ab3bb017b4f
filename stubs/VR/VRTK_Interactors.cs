// Stand-in for VRTK's touch/use/grab controller scripts (library not available here): components on a
// controller that drive the interactable hooks; the host calls ForceTouch/AttemptUse/AttemptGrab etc.
using UnityEngine;

namespace VRTK
{
    public class VRTK_InteractTouch : MonoBehaviour
    {
        GameObject touchedObject;

        public GameObject GetTouchedObject() { return touchedObject; }

        // Touches the interactable on obj or its parents (none: nothing touched).
        public void ForceTouch(GameObject obj)
        {
            var io = obj != null ? obj.GetComponentInParent<VRTK_InteractableObject>() : null;
            if (io != null && io.gameObject == touchedObject) return;
            ForceStopTouching();
            if (io == null || !io.enabled) return;
            touchedObject = io.gameObject;
            if (!io.touching.Contains(this)) io.touching.Add(this);
            io.StartTouching(this);
        }

        public void ForceStopTouching()
        {
            var io = touchedObject != null ? touchedObject.GetComponent<VRTK_InteractableObject>() : null;
            touchedObject = null;
            if (io == null) return;
            io.touching.Remove(this);
            io.StopTouching(this);
        }
    }

    public class VRTK_InteractUse : MonoBehaviour
    {
        VRTK_InteractableObject usingObject;

        public GameObject GetUsingObject() { return usingObject != null ? usingObject.gameObject : null; }

        // Uses the touched interactable when it is usable and enabled.
        public void AttemptUse()
        {
            var touch = GetComponent<VRTK_InteractTouch>();
            var obj = touch != null ? touch.GetTouchedObject() : null;
            var io = obj != null ? obj.GetComponent<VRTK_InteractableObject>() : null;
            if (io == null || !io.enabled || !io.isUsable) return;
            AttemptStopUse();
            usingObject = io;
            io.usingBy = this;
            io.StartUsing(this);
        }

        public void AttemptStopUse()
        {
            var io = usingObject;
            usingObject = null;
            if (io == null) return;
            if (io.usingBy == this) io.usingBy = null;
            io.StopUsing(this);
        }
    }

    public class VRTK_InteractGrab : MonoBehaviour
    {
        VRTK_InteractableObject grabbedObject;

        public GameObject GetGrabbedObject() { return grabbedObject != null ? grabbedObject.gameObject : null; }

        // Grabs the touched interactable when it is grabbable, enabled and not held (here or remotely).
        public void AttemptGrab()
        {
            if (grabbedObject != null) return;
            var touch = GetComponent<VRTK_InteractTouch>();
            var obj = touch != null ? touch.GetTouchedObject() : null;
            var io = obj != null ? obj.GetComponent<VRTK_InteractableObject>() : null;
            if (io == null || !io.enabled || !io.isGrabbable || io.networkGrabbed || io.IsGrabbed()) return;
            grabbedObject = io;
            io.grabbing = this;
            io.Grabbed(this);
        }

        public void ForceRelease()
        {
            var io = grabbedObject;
            grabbedObject = null;
            if (io == null) return;
            if (io.grabbing == this) io.grabbing = null;
            io.Ungrabbed(this);
        }
    }
}

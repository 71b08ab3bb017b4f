// Stand-in for VRTK's touch/use/grab controller scripts (library not available here): components on a
// controller that drive the interactable hooks; the host calls ForceTouch/AttemptUse/AttemptGrab etc.
using UnityEngine;

namespace VRTK
{
    public class VRTK_InteractTouch : MonoBehaviour
    {
        internal VRTK_InteractableObject touched;

        public GameObject GetTouchedObject() { return touched != null ? touched.gameObject : null; }

        // Touches the interactable on obj or its parents (none: nothing touched).
        public void ForceTouch(GameObject obj)
        {
            var io = obj != null ? obj.GetComponentInParent<VRTK_InteractableObject>() : null;
            if (io != null && io == touched) return;
            ForceStopTouching();
            if (io == null || !io.enabled) return;
            touched = io;
            if (!io.touching.Contains(this)) io.touching.Add(this);
            io.StartTouching(this);
        }

        public void ForceStopTouching()
        {
            var io = touched;
            touched = null;
            if (io == null) return;
            io.touching.Remove(this);
            io.StopTouching(this);
        }
    }

    public class VRTK_InteractUse : MonoBehaviour
    {
        VRTK_InteractableObject usingObject;

        public GameObject GetUsingObject() { return usingObject != null ? usingObject.gameObject : null; }

        // The interactable the controller's touch component is touching, if any.
        internal static VRTK_InteractableObject Touched(Component controller)
        {
            var touch = controller.GetComponent<VRTK_InteractTouch>();
            return touch != null ? touch.touched : null;
        }

        // Uses the touched interactable when it is usable and enabled.
        public void AttemptUse()
        {
            var io = Touched(this);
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
            var io = VRTK_InteractUse.Touched(this);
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

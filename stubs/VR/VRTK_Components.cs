// Stand-ins for VRTK's grab-attach, secondary-grab and controllable scripts (library not available
// here): plain components, required by src/ but with no members it uses.
using UnityEngine;

namespace VRTK.GrabAttachMechanics
{
    public class VRTK_ChildOfControllerGrabAttach : MonoBehaviour { }
}

namespace VRTK.SecondaryControllerGrabActions
{
    public class VRTK_SwapControllerGrabAction : MonoBehaviour { }
}

namespace VRTK.Controllables
{
    public abstract class VRTK_BaseControllable : MonoBehaviour { }
}

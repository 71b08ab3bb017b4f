// Stand-in for VRTK's controller events (library not available here): the events src/ subscribes to,
// each raised by a public On<Event>(args) method the host calls; the button state bools follow them.
using UnityEngine;

namespace VRTK
{
    public struct ControllerInteractionEventArgs
    {
        public uint controllerIndex;
        public float buttonPressure;
        public Vector2 touchpadAxis;
        public float touchpadAngle;
    }

    public delegate void ControllerInteractionEventHandler(object sender, ControllerInteractionEventArgs e);

    public class VRTK_ControllerEvents : MonoBehaviour
    {
        public event ControllerInteractionEventHandler TriggerPressed, TriggerReleased, TriggerTouchStart, TriggerTouchEnd;
        public event ControllerInteractionEventHandler TriggerHairlineStart, TriggerHairlineEnd, TriggerClicked, TriggerUnclicked;
        public event ControllerInteractionEventHandler TriggerAxisChanged, GripPressed, GripReleased, GripTouchStart;
        public event ControllerInteractionEventHandler GripTouchEnd, GripHairlineStart, GripHairlineEnd, GripClicked;
        public event ControllerInteractionEventHandler GripUnclicked, GripAxisChanged, TouchpadPressed, TouchpadReleased;
        public event ControllerInteractionEventHandler TouchpadTouchStart, TouchpadTouchEnd, TouchpadAxisChanged, ButtonOnePressed;
        public event ControllerInteractionEventHandler ButtonOneReleased, ButtonOneTouchStart, ButtonOneTouchEnd, ButtonTwoPressed;
        public event ControllerInteractionEventHandler ButtonTwoReleased, ButtonTwoTouchStart, ButtonTwoTouchEnd, ControllerEnabled;
        public event ControllerInteractionEventHandler ControllerDisabled, ControllerIndexChanged;

        public bool triggerPressed, triggerTouched, triggerHairlinePressed, triggerClicked, gripPressed;
        public bool gripTouched, gripHairlinePressed, gripClicked, touchpadPressed, touchpadTouched;
        public bool buttonOnePressed, buttonOneTouched, buttonTwoPressed, buttonTwoTouched, controllerEnabled;

        Vector2 touchpadAxis;

        public Vector2 GetTouchpadAxis() { return touchpadAxis; }

        // Args for the current touchpad state (angle in degrees clockwise from up, as a controller reports).
        public ControllerInteractionEventArgs CurrentArgs(float buttonPressure = 0f)
        {
            float angle = Mathf.Atan2(touchpadAxis.x, touchpadAxis.y) * Mathf.Rad2Deg;
            return new ControllerInteractionEventArgs { buttonPressure = buttonPressure, touchpadAxis = touchpadAxis, touchpadAngle = angle < 0 ? angle + 360f : angle };
        }

        // Moves the thumb on the touchpad and raises TouchpadAxisChanged.
        public void SetTouchpadAxis(Vector2 axis)
        {
            touchpadAxis = axis;
            OnTouchpadAxisChanged(CurrentArgs());
        }

        public virtual void OnTriggerPressed(ControllerInteractionEventArgs e) { triggerPressed = true; TriggerPressed?.Invoke(this, e); }
        public virtual void OnTriggerReleased(ControllerInteractionEventArgs e) { triggerPressed = false; TriggerReleased?.Invoke(this, e); }
        public virtual void OnTriggerTouchStart(ControllerInteractionEventArgs e) { triggerTouched = true; TriggerTouchStart?.Invoke(this, e); }
        public virtual void OnTriggerTouchEnd(ControllerInteractionEventArgs e) { triggerTouched = false; TriggerTouchEnd?.Invoke(this, e); }
        public virtual void OnTriggerHairlineStart(ControllerInteractionEventArgs e) { triggerHairlinePressed = true; TriggerHairlineStart?.Invoke(this, e); }
        public virtual void OnTriggerHairlineEnd(ControllerInteractionEventArgs e) { triggerHairlinePressed = false; TriggerHairlineEnd?.Invoke(this, e); }
        public virtual void OnTriggerClicked(ControllerInteractionEventArgs e) { triggerClicked = true; TriggerClicked?.Invoke(this, e); }
        public virtual void OnTriggerUnclicked(ControllerInteractionEventArgs e) { triggerClicked = false; TriggerUnclicked?.Invoke(this, e); }
        public virtual void OnTriggerAxisChanged(ControllerInteractionEventArgs e) { TriggerAxisChanged?.Invoke(this, e); }
        public virtual void OnGripPressed(ControllerInteractionEventArgs e) { gripPressed = true; GripPressed?.Invoke(this, e); }
        public virtual void OnGripReleased(ControllerInteractionEventArgs e) { gripPressed = false; GripReleased?.Invoke(this, e); }
        public virtual void OnGripTouchStart(ControllerInteractionEventArgs e) { gripTouched = true; GripTouchStart?.Invoke(this, e); }
        public virtual void OnGripTouchEnd(ControllerInteractionEventArgs e) { gripTouched = false; GripTouchEnd?.Invoke(this, e); }
        public virtual void OnGripHairlineStart(ControllerInteractionEventArgs e) { gripHairlinePressed = true; GripHairlineStart?.Invoke(this, e); }
        public virtual void OnGripHairlineEnd(ControllerInteractionEventArgs e) { gripHairlinePressed = false; GripHairlineEnd?.Invoke(this, e); }
        public virtual void OnGripClicked(ControllerInteractionEventArgs e) { gripClicked = true; GripClicked?.Invoke(this, e); }
        public virtual void OnGripUnclicked(ControllerInteractionEventArgs e) { gripClicked = false; GripUnclicked?.Invoke(this, e); }
        public virtual void OnGripAxisChanged(ControllerInteractionEventArgs e) { GripAxisChanged?.Invoke(this, e); }
        public virtual void OnTouchpadPressed(ControllerInteractionEventArgs e) { touchpadPressed = true; TouchpadPressed?.Invoke(this, e); }
        public virtual void OnTouchpadReleased(ControllerInteractionEventArgs e) { touchpadPressed = false; TouchpadReleased?.Invoke(this, e); }
        public virtual void OnTouchpadTouchStart(ControllerInteractionEventArgs e) { touchpadTouched = true; TouchpadTouchStart?.Invoke(this, e); }
        public virtual void OnTouchpadTouchEnd(ControllerInteractionEventArgs e) { touchpadTouched = false; TouchpadTouchEnd?.Invoke(this, e); }
        public virtual void OnTouchpadAxisChanged(ControllerInteractionEventArgs e) { TouchpadAxisChanged?.Invoke(this, e); }
        public virtual void OnButtonOnePressed(ControllerInteractionEventArgs e) { buttonOnePressed = true; ButtonOnePressed?.Invoke(this, e); }
        public virtual void OnButtonOneReleased(ControllerInteractionEventArgs e) { buttonOnePressed = false; ButtonOneReleased?.Invoke(this, e); }
        public virtual void OnButtonOneTouchStart(ControllerInteractionEventArgs e) { buttonOneTouched = true; ButtonOneTouchStart?.Invoke(this, e); }
        public virtual void OnButtonOneTouchEnd(ControllerInteractionEventArgs e) { buttonOneTouched = false; ButtonOneTouchEnd?.Invoke(this, e); }
        public virtual void OnButtonTwoPressed(ControllerInteractionEventArgs e) { buttonTwoPressed = true; ButtonTwoPressed?.Invoke(this, e); }
        public virtual void OnButtonTwoReleased(ControllerInteractionEventArgs e) { buttonTwoPressed = false; ButtonTwoReleased?.Invoke(this, e); }
        public virtual void OnButtonTwoTouchStart(ControllerInteractionEventArgs e) { buttonTwoTouched = true; ButtonTwoTouchStart?.Invoke(this, e); }
        public virtual void OnButtonTwoTouchEnd(ControllerInteractionEventArgs e) { buttonTwoTouched = false; ButtonTwoTouchEnd?.Invoke(this, e); }
        public virtual void OnControllerEnabled(ControllerInteractionEventArgs e) { controllerEnabled = true; ControllerEnabled?.Invoke(this, e); }
        public virtual void OnControllerDisabled(ControllerInteractionEventArgs e) { controllerEnabled = false; ControllerDisabled?.Invoke(this, e); }
        public virtual void OnControllerIndexChanged(ControllerInteractionEventArgs e) { ControllerIndexChanged?.Invoke(this, e); }
    }
}

// Stand-in for VRTK's controller events (library not available here): the events src/ subscribes to; those
// the host drives are raised by a public On<Event>(args) method it calls; the button state bools follow them.
using UnityEngine;

namespace VRTK
{
    public struct ControllerInteractionEventArgs
    {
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

        public bool triggerPressed, touchpadPressed, touchpadTouched;
        public bool buttonOnePressed, buttonTwoPressed, controllerEnabled;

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

        /// <summary>
        /// The flags and events change only when the host calls these methods; VRTK sets and raises
        /// them itself from the controller's input each frame.
        /// </summary>
        public virtual void OnTriggerPressed(ControllerInteractionEventArgs e) { triggerPressed = true; TriggerPressed?.Invoke(this, e); }
        public virtual void OnTriggerReleased(ControllerInteractionEventArgs e) { triggerPressed = false; TriggerReleased?.Invoke(this, e); }
        public virtual void OnTouchpadPressed(ControllerInteractionEventArgs e) { touchpadPressed = true; TouchpadPressed?.Invoke(this, e); }
        public virtual void OnTouchpadTouchStart(ControllerInteractionEventArgs e) { touchpadTouched = true; TouchpadTouchStart?.Invoke(this, e); }
        public virtual void OnTouchpadTouchEnd(ControllerInteractionEventArgs e) { touchpadTouched = false; TouchpadTouchEnd?.Invoke(this, e); }
        public virtual void OnTouchpadAxisChanged(ControllerInteractionEventArgs e) { TouchpadAxisChanged?.Invoke(this, e); }
        public virtual void OnButtonOnePressed(ControllerInteractionEventArgs e) { buttonOnePressed = true; ButtonOnePressed?.Invoke(this, e); }
        public virtual void OnButtonTwoPressed(ControllerInteractionEventArgs e) { buttonTwoPressed = true; ButtonTwoPressed?.Invoke(this, e); }
        public virtual void OnControllerEnabled(ControllerInteractionEventArgs e) { controllerEnabled = true; ControllerEnabled?.Invoke(this, e); }
    }
}

/*
 * Turns one VR controller's VRTK input into options-menu commands, snap turns and hand animation.
 * Start finds the movement and turn components above it, the OptionsMenu on the assigned options
 * object and an animation component below, then subscribes a handler to each listed controller
 * event; many of those handlers are empty. While the options object is active, trigger presses use
 * the selection and touchpad presses pick a direction; while it is inactive, touchpad input drives
 * the turner instead. Button one or two opens the menu or passes the press to it, and walking is
 * frozen while the menu stays open.
 */
using UnityEngine;

public class optionsControllerListener : MonoBehaviour
{
    /// <summary>
    /// Start reads the OptionsMenu from this object, and the press handlers test whether it is
    /// active.
    /// </summary>
    public GameObject gameOptions;
    OptionsMenu omc;
    dpadMovement myMovement;
    dpadTurner myTurner;
    controllerAnimations controllerAnim;
    /// <summary>
    /// Starts at 0; only DoTouchpadAxisChanged changes it.
    /// </summary>
    int touchpadHorizontalState; // -1 : left active, 1, right active, 0 neither active

    void Start()
    {
        if (gameOptions == null) {
            // This is only logged, and setup carries on.
            Debug.LogError("No Assigned game options");
        }
        if (GetComponent<VRTK.VRTK_ControllerEvents>() == null)
        {
            Debug.LogError("VRTK_ControllerEvents_ListenerExample is required to be attached to a Controller that has the VRTK_ControllerEvents script attached to it");
            // Returning here leaves every event unsubscribed, so none of the handlers below run
            // for this controller.
            return;
        }
        // Either may be null if no parent has the component; the handlers test them before use,
        // and DoButtonTwoPressed looks them up again.
        myMovement = GetComponentInParent<dpadMovement>();
        myTurner = GetComponentInParent<dpadTurner>();
        omc = gameOptions.GetComponent<OptionsMenu>();
        controllerAnim = GetComponentInChildren<controllerAnimations>();

        //Setup controller event listeners

        GetComponent<VRTK.VRTK_ControllerEvents>().TriggerPressed += new VRTK.ControllerInteractionEventHandler(DoTriggerPressed);
        GetComponent<VRTK.VRTK_ControllerEvents>().TriggerReleased += new VRTK.ControllerInteractionEventHandler(DoTriggerReleased);

        GetComponent<VRTK.VRTK_ControllerEvents>().TriggerTouchStart += new VRTK.ControllerInteractionEventHandler(DoTriggerTouchStart);
        GetComponent<VRTK.VRTK_ControllerEvents>().TriggerTouchEnd += new VRTK.ControllerInteractionEventHandler(DoTriggerTouchEnd);

        GetComponent<VRTK.VRTK_ControllerEvents>().TriggerHairlineStart += new VRTK.ControllerInteractionEventHandler(DoTriggerHairlineStart);
        GetComponent<VRTK.VRTK_ControllerEvents>().TriggerHairlineEnd += new VRTK.ControllerInteractionEventHandler(DoTriggerHairlineEnd);

        GetComponent<VRTK.VRTK_ControllerEvents>().TriggerClicked += new VRTK.ControllerInteractionEventHandler(DoTriggerClicked);
        GetComponent<VRTK.VRTK_ControllerEvents>().TriggerUnclicked += new VRTK.ControllerInteractionEventHandler(DoTriggerUnclicked);

        GetComponent<VRTK.VRTK_ControllerEvents>().TriggerAxisChanged += new VRTK.ControllerInteractionEventHandler(DoTriggerAxisChanged);


        GetComponent<VRTK.VRTK_ControllerEvents>().GripPressed += new VRTK.ControllerInteractionEventHandler(DoGripPressed);
        GetComponent<VRTK.VRTK_ControllerEvents>().GripReleased += new VRTK.ControllerInteractionEventHandler(DoGripReleased);

        GetComponent<VRTK.VRTK_ControllerEvents>().GripTouchStart += new VRTK.ControllerInteractionEventHandler(DoGripTouchStart);
        GetComponent<VRTK.VRTK_ControllerEvents>().GripTouchEnd += new VRTK.ControllerInteractionEventHandler(DoGripTouchEnd);

        GetComponent<VRTK.VRTK_ControllerEvents>().GripHairlineStart += new VRTK.ControllerInteractionEventHandler(DoGripHairlineStart);
        GetComponent<VRTK.VRTK_ControllerEvents>().GripHairlineEnd += new VRTK.ControllerInteractionEventHandler(DoGripHairlineEnd);

        GetComponent<VRTK.VRTK_ControllerEvents>().GripClicked += new VRTK.ControllerInteractionEventHandler(DoGripClicked);
        GetComponent<VRTK.VRTK_ControllerEvents>().GripUnclicked += new VRTK.ControllerInteractionEventHandler(DoGripUnclicked);

        GetComponent<VRTK.VRTK_ControllerEvents>().GripAxisChanged += new VRTK.ControllerInteractionEventHandler(DoGripAxisChanged);


        GetComponent<VRTK.VRTK_ControllerEvents>().TouchpadPressed += new VRTK.ControllerInteractionEventHandler(DoTouchpadPressed);
        GetComponent<VRTK.VRTK_ControllerEvents>().TouchpadReleased += new VRTK.ControllerInteractionEventHandler(DoTouchpadReleased);

        GetComponent<VRTK.VRTK_ControllerEvents>().TouchpadTouchStart += new VRTK.ControllerInteractionEventHandler(DoTouchpadTouchStart);
        GetComponent<VRTK.VRTK_ControllerEvents>().TouchpadTouchEnd += new VRTK.ControllerInteractionEventHandler(DoTouchpadTouchEnd);

        GetComponent<VRTK.VRTK_ControllerEvents>().TouchpadAxisChanged += new VRTK.ControllerInteractionEventHandler(DoTouchpadAxisChanged);


        GetComponent<VRTK.VRTK_ControllerEvents>().ButtonOnePressed += new VRTK.ControllerInteractionEventHandler(DoButtonOnePressed);
        GetComponent<VRTK.VRTK_ControllerEvents>().ButtonOneReleased += new VRTK.ControllerInteractionEventHandler(DoButtonOneReleased);

        GetComponent<VRTK.VRTK_ControllerEvents>().ButtonOneTouchStart += new VRTK.ControllerInteractionEventHandler(DoButtonOneTouchStart);
        GetComponent<VRTK.VRTK_ControllerEvents>().ButtonOneTouchEnd += new VRTK.ControllerInteractionEventHandler(DoButtonOneTouchEnd);


        GetComponent<VRTK.VRTK_ControllerEvents>().ButtonTwoPressed += new VRTK.ControllerInteractionEventHandler(DoButtonTwoPressed);
        GetComponent<VRTK.VRTK_ControllerEvents>().ButtonTwoReleased += new VRTK.ControllerInteractionEventHandler(DoButtonTwoReleased);

        GetComponent<VRTK.VRTK_ControllerEvents>().ButtonTwoTouchStart += new VRTK.ControllerInteractionEventHandler(DoButtonTwoTouchStart);
        GetComponent<VRTK.VRTK_ControllerEvents>().ButtonTwoTouchEnd += new VRTK.ControllerInteractionEventHandler(DoButtonTwoTouchEnd);


        GetComponent<VRTK.VRTK_ControllerEvents>().ControllerEnabled += new VRTK.ControllerInteractionEventHandler(DoControllerEnabled);
        GetComponent<VRTK.VRTK_ControllerEvents>().ControllerDisabled += new VRTK.ControllerInteractionEventHandler(DoControllerDisabled);

        GetComponent<VRTK.VRTK_ControllerEvents>().ControllerIndexChanged += new VRTK.ControllerInteractionEventHandler(DoControllerIndexChanged);
    }

    void DoTriggerPressed(object sender, VRTK.ControllerInteractionEventArgs e)
    {
        // Trigger presses act only while the menu is open; with it closed the trigger does nothing
        // here.
        if (gameOptions.activeSelf)
        {
            omc.Use();
        }          
    }

    void DoTouchpadPressed(object sender, VRTK.ControllerInteractionEventArgs e)
    {
        if (gameOptions.activeSelf)
        {
            // Reads the axis from the component rather than from the event arguments; x and y each
            // run from -1 to 1.
            Vector2 touchPadState = GetComponent<VRTK.VRTK_ControllerEvents>().GetTouchpadAxis();
            // The pad is split into four wedges by its diagonals: whichever of the absolute x and
            // y is larger picks horizontal or vertical, ties on the upper half go to Up, and the
            // exact centre counts as Up.
            if (touchPadState[0] <= 0)
            { //left half of touchpad
                if (touchPadState[1] >= 0)
                { // upper left half of the trackpad
                    // For example (-0.3, 0.8) gives 0.8 >= 0.3, so Up, while (-0.8, 0.3) fails the
                    // test and gives Left.
                    if (touchPadState[1] >= (-touchPadState[0]))
                    {
                        omc.Up();
                    }
                    else
                    {
                        omc.Left();
                    }
                }
                else
                { // lower left half of the trackpad
                    // For example (-0.8, -0.3) gives -0.3 >= -0.8, so Left, while (-0.3, -0.8)
                    // gives Down; a press exactly on the diagonal goes Left.
                    if (touchPadState[1] >= touchPadState[0])
                    {
                        omc.Left();
                    }
                    else
                    {
                        omc.Down();
                    }
                }

            }
            else
            {// right half of trackpad
                if (touchPadState[1] >= 0)
                { // upper right half of the trackpad
                    // For example (0.3, 0.8) gives Up and (0.8, 0.3) gives Right; a press on the
                    // diagonal goes Up.
                    if (touchPadState[1] >= touchPadState[0])
                    {
                        omc.Up();
                    }
                    else
                    {
                        omc.Right();
                    }
                }
                else
                { // lower right half of the trackpad
                    // For example (0.8, -0.3) gives -0.3 >= -0.8, so Right, while (0.3, -0.8)
                    // gives Down; a press on the diagonal goes Right.
                    if (touchPadState[1] >= -touchPadState[0])
                    {
                        omc.Right();
                    }
                    else
                    {
                        omc.Down();
                    }
                }
            }
        }
        else if (myTurner && myTurner.enabled)
        {
            // Reached only with the menu closed and an enabled turner found in a parent.
            Vector2 touchPadState = GetComponent<VRTK.VRTK_ControllerEvents>().GetTouchpadAxis();
            // x runs from -1 to 1, so a press between -0.6 and 0.6, centre included, turns nowhere.
            if (touchPadState.x > 0.6)
            { // turn in right direction
                myTurner.TurnRight();
            }
            else if (touchPadState.x < -0.6)
            { // turn in left direction
                myTurner.TurnLeft();
            }
        }
    }

    void DebugLogger(uint index, string button, string action, VRTK.ControllerInteractionEventArgs e)
    {
        // Builds one log line from the controller index, the button and action labels, and the
        // event's pressure, touchpad axis and angle.
        Debug.Log("Controller on index '" + index + "' " + button + " has been " + action
                    + " with a pressure of " + e.buttonPressure + " / trackpad axis at: " + e.touchpadAxis + " (" + e.touchpadAngle + " degrees)");
    }

    void DoTriggerReleased(object sender, VRTK.ControllerInteractionEventArgs e)
    {
        if(controllerAnim) { //Not null
            // Releasing the trigger ends the grab animation whether or not the menu is open.
            controllerAnim.UnGrab();
        }
    }

    /// <summary>
    /// This handler and the other empty ones below are subscribed in Start but have no body, so
    /// those events have no effect here.
    /// </summary>
    void DoTriggerTouchStart(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoTriggerTouchEnd(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoTriggerHairlineStart(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoTriggerHairlineEnd(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoTriggerClicked(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoTriggerUnclicked(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoTriggerAxisChanged(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoGripPressed(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoGripReleased(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoGripTouchStart(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoGripTouchEnd(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoGripHairlineStart(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoGripHairlineEnd(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoGripClicked(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoGripUnclicked(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoGripAxisChanged(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoTouchpadReleased(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoTouchpadTouchStart(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoTouchpadTouchEnd(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    /// <summary>
    /// Works as a latch with hysteresis so one sideways swipe turns once: a turn fires when x
    /// passes beyond 0.8 from neutral, and the latch clears only when x comes back inside 0.3 on
    /// that side. For example x going 0.5, 0.85, 0.6, 0.2, 0.9 turns right at 0.85, stays latched
    /// at 0.6, clears at 0.2 and turns right again at 0.9.
    /// </summary>
    void DoTouchpadAxisChanged(object sender, VRTK.ControllerInteractionEventArgs e)
    {
        // The state changes even when no turner is found or it is disabled; only the turn call is
        // skipped.
        if (touchpadHorizontalState == 0)
        { // if neutral
            if (e.touchpadAxis[0] > 0.8) // far right
            {
                touchpadHorizontalState = 1;
                if (myTurner && myTurner.enabled) {
                    myTurner.TurnRight();
                }
            }
            else if (e.touchpadAxis[0] < -0.8) // far left
            {
                touchpadHorizontalState = -1;
                if (myTurner && myTurner.enabled) {
                    myTurner.TurnLeft();
                }
            }
        }
        else if (touchpadHorizontalState == 1)
        { // if right
            if (e.touchpadAxis[0] < 0.3)
            {
                touchpadHorizontalState = 0; //back to neutral
                // If one axis update jumps straight from latched right to beyond -0.8, the state
                // clears and latches left in the same call, turning left once.
                if (e.touchpadAxis[0] < -0.8) // far left
                {
                    touchpadHorizontalState = -1;
                    if (myTurner && myTurner.enabled) {
                        myTurner.TurnLeft();
                    }
                }
            }
        }
        else
        { // if left
            if (e.touchpadAxis[0] > -0.3)
            {
                touchpadHorizontalState = 0; //back to neutral
                // Mirror case: a jump from latched left straight past 0.8 latches right and turns
                // right in the same call.
                if (e.touchpadAxis[0] > 0.8) // far right
                {
                    touchpadHorizontalState = 1;
                    if (myTurner && myTurner.enabled) {
                        myTurner.TurnRight();
                    }
                }
            }
        }
    }

    void DoButtonOnePressed(object sender, VRTK.ControllerInteractionEventArgs e)
    {
        // When the NetworkManager reports Oculus, button one is ignored entirely, and only button
        // two toggles the menu.
        if(Singleton<NetworkManager>.instance && Singleton<NetworkManager>.instance.Oculus){ //oculus doesn't have menu button, button 2 should not get here anyway
            return;
        }
        // Opening only activates the options object; when it is already open, the press is passed
        // to Unuse instead.
        if(gameOptions.activeSelf)
        {
            omc.Unuse();
        }
        else
        {
            gameOptions.SetActive(true);
        }
        //freeze players if they bring up menu
        if(myMovement) {
            // Read after the toggle, so it reflects the menu's state after this press: open
            // freezes movement and closed releases it.
            myMovement.active = !gameOptions.activeSelf; //freeze when menu is up
        }
    }

    void DoButtonOneReleased(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoButtonOneTouchStart(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoButtonOneTouchEnd(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoButtonTwoPressed(object sender, VRTK.ControllerInteractionEventArgs e){
        // Looks both components up again here in case they were not found when Start ran.
        if(myTurner == null) {
            myTurner = GetComponentInParent<dpadTurner>();
        }
        if(myMovement == null) {
            myMovement = GetComponentInParent<dpadMovement>();
        }
        // Same toggle as button one, but without the Oculus check.
        if(gameOptions.activeSelf)
        {
            omc.Unuse();
        }
        else
        {
            gameOptions.SetActive(true);
        }
        //freeze players if they bring up menu
        if(myMovement) {
            myMovement.active = !gameOptions.activeSelf; //freeze when menu is up
        }
    }
    void DoButtonTwoReleased(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoButtonTwoTouchStart(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoButtonTwoTouchEnd(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoControllerEnabled(object sender, VRTK.ControllerInteractionEventArgs e)
    {
        if(controllerAnim) { //not null
            // Calls ClearPoint on the hand animation whenever VRTK reports the controller enabled,
            // provided one was found at Start.
            controllerAnim.ClearPoint();
        }
    }

    void DoControllerDisabled(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }

    void DoControllerIndexChanged(object sender, VRTK.ControllerInteractionEventArgs e)
    {
    }
}

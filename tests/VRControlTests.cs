/*
 * Drives the local VR rig through simulated controller input. Rig restarts the lobby, adds hands,
 * walking, turning and a menu to the VR local-player prefab, and loads scene 0 in VR mode. It then
 * caches the spawned player's components in the shared fields. Walk and PressPad feed the
 * touchpad, and the tests read rig position, yaw, menu state and component flags. Each call to Rig
 * replaces the cached fields, so it comes first in every test.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using VRTK;
using Xunit;

public class VRControlTests : GameTest
{
    /// <summary>
    /// These fields are filled by Rig from the spawned player, not from the prefab; the flick test
    /// later swaps pad for a bare controller.
    /// </summary>
    dpadMovement walk;
    dpadTurner turner;
    VRTK_ControllerEvents pad;
    OptionsMenu menu;
    Transform head;

    /// <summary>The lobby restarted in VR: the local rig (head, hands, walking and turning, menu on the right controller).</summary>
    GameObject Rig(params GameObject[] menuEntries)
    {
        StartLobby();
        // Every change goes onto the prefab before scene 0 loads, so the local player created by
        // that load carries them; edits made after the load would not reach the copy.
        GameObject prefab = LobbyScene.VRLocalPrefab;
        prefab.AddComponent<SteamVR_PlayArea>();
        // The head sits 0.5 m off the rig's centre, so turning about the head moves the rig's
        // position, which the turn test relies on.
        prefab.GetComponentInChildren<headFinder>().transform.localPosition = new Vector3(0.5f, 1.6f, 0f);
        prefab.GetComponentInChildren<headFinder>().gameObject.AddComponent<VRTK_HeadsetFade>();
        // Only the right hand receives the controller events, the grab components and the menu
        // listener.
        GameObject hand = prefab.GetComponentsInChildren<handFinder>().First(h => !h.isLeft).gameObject;
        hand.AddComponent<Animator>();
        hand.AddComponent<VRTK_InteractTouch>();
        hand.AddComponent<VRTK_InteractGrab>();
        LobbyScene.Prefab("Model", hand).AddComponent<controllerAnimations>();
        prefab.AddComponent<dpadMovement>().controller = hand.AddComponent<VRTK_ControllerEvents>();
        hand.AddComponent<optionsControllerListener>();
        GameObject click = LobbyScene.Prefab("TurnSound");
        click.AddComponent<ToggleSoundController>().openingSounds = new[] { AudioClip.Create("click", 44100, 1, 44100, false) };
        prefab.AddComponent<dpadTurner>().turnerAudioPrefab = click;

        // isVR must be set before the scene load so that the VR prefab is the one spawned as the
        // local player.
        Net.isVR = true;
        SceneManager.LoadScene(0);
        GameObject rig = PlayerManager.S.GetLocalPlayer().gameObject;
        (walk, turner, pad) = (rig.GetComponent<dpadMovement>(), rig.GetComponent<dpadTurner>(), rig.GetComponentInChildren<VRTK_ControllerEvents>());
        head = rig.GetComponentInChildren<headFinder>().transform;
        menu = MenuRig.Build(menuEntries);
        // The menu's parent is attached to the rig without keeping its world position, so the menu
        // follows the player.
        menu.transform.parent.SetParent(rig.transform, false);
        rig.GetComponentInChildren<optionsControllerListener>().gameOptions = menu.gameObject;
        Frames();
        return rig;
    }

    /// <summary>
    /// Holds the axis between touch start and touch end, then zeroes it so no motion carries into
    /// the next step. As the tests expect, Vector2.up held for 1 s moves the rig 1 along z.
    /// </summary>
    void Walk(Vector2 axis, float seconds)
    {
        pad.OnTouchpadTouchStart(pad.CurrentArgs());
        pad.SetTouchpadAxis(axis);
        Seconds(seconds);
        pad.OnTouchpadTouchEnd(pad.CurrentArgs());
        pad.SetTouchpadAxis(Vector2.zero);
    }

    /// <summary>
    /// The axis is set before the press so that the press handler reads the new position.
    /// </summary>
    void PressPad(float x, float y)
    {
        pad.SetTouchpadAxis(new Vector2(x, y));
        pad.OnTouchpadPressed(pad.CurrentArgs());
        Frames();
    }

    [Fact]
    public void ControllerWalksTurnsAndOpensTheMenu()
    {
        GameObject rig = Rig(MenuRig.Entry<VRmovementButton>("Move", true));
        Walk(Vector2.up, 1f);
        Assert.Equal(1f, rig.transform.position.z, 2);

        Vector3 eye = head.position;
        PressPad(0f, 0f); // the centre turns nowhere
        Assert.Equal(0f, rig.transform.eulerAngles.y, 2);
        PressPad(0.7f, 0f); // right of the dead band
        Assert.Equal(90f, rig.transform.eulerAngles.y, 2);
        Assert.True(head.position == eye); // turned about the head
        // A turn fades to black and back, and by 0.5 s the fade has finished.
        VRTK_HeadsetFade fade = head.GetComponent<VRTK_HeadsetFade>();
        Assert.Equal(Color.black, fade.fadeColor);
        Assert.True(fade.IsTransitioning());
        Assert.Contains(Object.FindObjectsOfType<ToggleSoundController>(), s => s.GetComponent<AudioSource>().isPlaying);
        Seconds(0.5f);
        Assert.Equal(0f, fade.CurrentAlpha);

        // Button two opens the menu, which takes the pad away from walking and turning.
        pad.OnButtonTwoPressed(pad.CurrentArgs());
        Frames();
        Assert.True(menu.gameObject.activeSelf);
        Assert.False(walk.active);
        PressPad(0.7f, 0.8f); // the pad now steers the menu
        Assert.True(MenuRig.Playing("Up"));
        Assert.Equal(90f, rig.transform.eulerAngles.y, 2);
        pad.OnTriggerPressed(pad.CurrentArgs());
        Assert.False(walk.enabled); // the movement entry was used
        pad.OnButtonOnePressed(pad.CurrentArgs()); // back: closes the menu in VR
        Assert.False(menu.gameObject.activeSelf);
        Assert.True(walk.active);
        AssertNoErrors();
    }

    [Fact]
    public void WalkingStopsAtAreasUntilGameManagerAllowsThem()
    {
        GameObject rig = Rig();
        // The Stairs area begins at z = 1.5, ahead of the rig.
        NavMesh.SetArea("Stairs", new Rect(-10f, 1.5f, 20f, 20f));
        Walk(Vector2.up, 3f); // the head may lean 0.5 into the area
        float edge = rig.transform.position.z;
        // 1.5 plus the 0.5 lean puts the edge near 2.0; the range allows for frame steps.
        Assert.InRange(edge, 1.9f, 2.05f);
        GameManager game = Spawn<GameManager>("GameManager");
        game.allowNavArea("Stairs");
        game.allowNavArea("Stairs"); // a repeated name changes nothing
        Walk(Vector2.up, 1f);
        Assert.Equal(edge + 1f, rig.transform.position.z, 2);
        Walk(new Vector2(0.1f, -0.1f), 1f); // drift is ignored
        Assert.Equal(edge + 1f, rig.transform.position.z, 2);
        AssertNoErrors();
    }

    [Fact]
    public void FlickTurnsOncePerFlickAndNotWhenTurningIsOff()
    {
        GameObject rig = Rig();
        float Yaw() => rig.transform.eulerAngles.y;
        // A flick turns on the axis change alone, with no press: entering the left zone gives one
        // 90° turn left, from 0 to 270.
        pad.SetTouchpadAxis(new Vector2(-0.9f, 0f));
        Assert.Equal(270f, Yaw(), 2);
        pad.SetTouchpadAxis(new Vector2(-0.5f, 0f)); // still inside the left zone
        pad.SetTouchpadAxis(new Vector2(-0.95f, 0f));
        Assert.Equal(270f, Yaw(), 2);
        pad.SetTouchpadAxis(new Vector2(0.9f, 0f)); // straight across: back and right at once
        Assert.Equal(0f, Yaw() % 360f, 2);

        // With the turner disabled, neither a flick nor a press may turn the rig.
        turner.enabled = false;
        pad.SetTouchpadAxis(Vector2.zero);
        pad.SetTouchpadAxis(new Vector2(0.9f, 0f));
        PressPad(0.9f, 0f);
        Assert.Equal(0f, Yaw() % 360f, 2);

        // This controller has an options listener but no turner, and its input must still be
        // handled without errors.
        GameObject options = new GameObject("Options");
        options.SetActive(false);
        pad = Spawn<optionsControllerListener>("Bare controller", l => { l.gameOptions = options; l.gameObject.AddComponent<VRTK_ControllerEvents>(); })
            .GetComponent<VRTK_ControllerEvents>();
        Frames();
        pad.SetTouchpadAxis(new Vector2(0.9f, 0f)); // no turner to turn
        PressPad(0.9f, 0f);
        AssertNoErrors();
    }

    [Fact]
    public void MenuEntriesToggleWalkingTurningAndSetHeight()
    {
        GameObject rig = Rig(MenuRig.Group(MenuRig.Entry<HeightAdjustSlider>("Height", false, s => { s.startValue = 5; s.maxValue = 10; })),
            MenuRig.Entry<VRmovementButton>("Move", true), MenuRig.Entry<VRturnerButton>("Turn", true));
        // Button two opens the menu, and the first trigger enters the height group, the first
        // entry.
        pad.OnButtonTwoPressed(pad.CurrentArgs());
        Frames();
        pad.OnTriggerPressed(pad.CurrentArgs()); // opens the height group
        Frames();
        // Two steps right from a start value of 5 leave both the rig height and Net.heightAdjust
        // at 0.1.
        PressPad(1f, 0f);
        PressPad(1f, 0f);
        Assert.Equal(0.1f, rig.transform.position.y, 3);
        Assert.Equal(0.1f, Net.heightAdjust, 3);

        // Backs out of the group, steps down to Move and toggles it, so its label reads OFF.
        pad.OnButtonTwoPressed(pad.CurrentArgs()); // back out of the group
        PressPad(0f, -1f);
        pad.OnTriggerPressed(pad.CurrentArgs());
        VRmovementButton move = menu.GetComponentInChildren<VRmovementButton>();
        Assert.False(walk.enabled);
        Assert.Equal("OFF", move.GetComponentInChildren<UnityEngine.UI.Text>().text);
        // Steps down again to Turn, where two triggers switch turning off and back on.
        PressPad(0f, -1f);
        pad.OnTriggerPressed(pad.CurrentArgs());
        Assert.False(turner.enabled);
        pad.OnTriggerPressed(pad.CurrentArgs());
        Assert.True(turner.enabled);
        Assert.Equal("ON", menu.GetComponentInChildren<VRturnerButton>().GetComponentInChildren<UnityEngine.UI.Text>().text);
        AssertNoErrors();
    }

    [Fact]
    public void MoveVRPlayerSlidesTheWholeRigOnlyInVR()
    {
        GameObject rig = Rig();
        // The lift is a 3 m rise over 1 s, so halfway the rig is at 1.5 m, checked to one decimal
        // place.
        MoveVRPlayer lift = Spawn<MoveVRPlayer>("Lift", m => { m.DirectionAndLength = new Vector3(0f, 3f, 0f); m.duration = 1f; });
        lift.Trigger();
        Seconds(0.5f);
        Assert.Equal(1.5f, rig.transform.position.y, 1);
        Seconds(0.6f);
        Assert.Equal(3f, rig.transform.position.y, 3);

        // Outside VR the trigger must leave the rig where it is.
        Net.isVR = false;
        lift.Trigger();
        Seconds(1.1f);
        Assert.Equal(3f, rig.transform.position.y, 3);
        AssertNoErrors();
    }

    [Fact]
    public void HandPointsWhileOverFocusAndGrabsUntilTheTriggerIsReleased()
    {
        GameObject rig = Rig();
        GameObject hand = pad.gameObject;
        controllerAnimations anim = hand.GetComponentInChildren<controllerAnimations>();
        Animator animator = hand.GetComponent<Animator>();
        Collider focus = new GameObject("Focus").AddComponent<BoxCollider>();
        // Two enters and one exit leave one focus still overlapped, so pointing stays on.
        anim.SendMessage("OnTriggerEnter", focus);
        anim.SendMessage("OnTriggerEnter", focus);
        anim.SendMessage("OnTriggerExit", focus);
        Assert.True(animator.GetBool("point")); // still over one
        // Re-enabling the controller clears pointing, and the extra exit that follows does not
        // stop the next enter from pointing again.
        pad.OnControllerEnabled(pad.CurrentArgs());
        Assert.False(animator.GetBool("point"));
        anim.SendMessage("OnTriggerExit", focus);
        anim.SendMessage("OnTriggerEnter", focus);
        Assert.True(animator.GetBool("point"));

        interactableObjectNetwork cup = Spawn<interactableObjectNetwork>("Cup", c => c.isGrabbable = true);
        Frames();
        // The touch is forced so the grab can begin without any colliders meeting.
        hand.GetComponent<VRTK_InteractTouch>().ForceTouch(cup.gameObject);
        hand.GetComponent<VRTK_InteractGrab>().AttemptGrab();
        Assert.True(animator.GetBool("grabbing"));
        pad.OnTriggerReleased(pad.CurrentArgs());
        Assert.False(animator.GetBool("grabbing"));
        AssertNoErrors();
    }
}

/*
 * Tests the teleporting door. Used while locked, it only plays its locked clip. Once its keypad is
 * unlocked, a use plays the open clip at both ends, fires OnPush at once, and moves the player and
 * plays the close clip after the door's delay. The VR test checks that the rig root is shifted so
 * the headset, not the rig origin, lands over the target.
 */
using UnityEngine;
using VRTK;
using Xunit;

public class DoorTests : RoomPieceTest
{
    /// <summary>
    /// One-second mono clips at 44100 Hz; only their names are checked.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

    [Fact]
    public void LockedDoorRattlesThenOpensAndMovesThePlayerAfterTheDelay()
    {
        FirstPersonController player = EnterRoom();
        Lock4Digit keypad = Spawn<Lock4Digit>("DoorLock", l => l.GetComponent<networkLock>().netID = 20);
        var otherSide = Spawn<AudioSource>("OtherDoor", s => s.transform.position = new Vector3(10, 0, 5));
        int pushes = 0, after = 0;
        var door = Put<teleportingDoor>("Door", new Vector3(0, 0.7f, 1), d =>
        {
            d.isUsable = true;
            d.hasLock = true;
            d.myLocks = new[] { keypad.gameObject };
            d.target = otherSide.transform;
            d.openClips = new[] { Clip("open") };
            d.closeClips = new[] { Clip("close") };
            d.lockedClips = new[] { Clip("locked") };
            d.gameObject.AddComponent<AudioSource>();
            d.gameObject.AddComponent<networkTeleportingDoor>().netID = 21;
            d.events.OnPush.AddListener(() => pushes++);
            d.events.OnAfterPush.AddListener(() => after++);
        });
        AudioSource sound = door.GetComponent<AudioSource>();
        Frames(1);

        Press(KeyCode.E);
        Assert.Equal("locked", sound.clip.name);
        Assert.True(sound.isPlaying);
        Assert.Equal(0, pushes);

        // ForceZeroUnlock opens the keypad without a code, so the next use goes through.
        keypad.ForceZeroUnlock();
        Press(KeyCode.E);
        Press(KeyCode.E); // already on the way: ignored
        Assert.Equal("open", sound.clip.name);
        Assert.Equal("open", otherSide.clip.name);
        Assert.True(otherSide.isPlaying);
        Assert.Equal(1, pushes);
        // Right after the push the player is still at the spawn point; the teleport waits for the
        // delay.
        Near(new Vector3(0, 0.7f, 0), player.transform.position);

        // After 1.1 seconds the after-push event has fired once and the player stands at the
        // target (10, 0, 5) raised by the 0.7 eye height.
        Seconds(1.1f);
        Assert.Equal(1, after);
        Near(new Vector3(10, 0.7f, 5), player.transform.position); // desktop eye height over the target
        Assert.Equal("close", sound.clip.name);
        AssertNoErrors();
    }

    [Fact]
    public void VrRigLandsWithTheHeadOverTheTarget()
    {
        VRTK_InteractTouch hand = VrHand(new Vector3(0.3f, 1.6f, 0.2f));
        Transform target = new GameObject("Target").transform;
        target.position = new Vector3(-4, 1, 2);
        var door = Put<teleportingDoor>("Door", Vector3.zero, d => { d.isUsable = true; d.target = target; d.tpDelay = 0.5f; });
        Frames(1);

        // Use touches, starts and stops using in one call, like one press of the use button.
        Use(hand, door);
        // 0.4 s is short of the 0.5 s tpDelay, so the rig has not moved yet.
        Seconds(0.4f);
        Near(Vector3.zero, hand.transform.parent.position);
        Seconds(0.2f);
        // With the head at local (0.3, 1.6, 0.2), the rig root lands at (-4 - 0.3, 1, 2 - 0.2) =
        // (-4.3, 1, 1.8). That puts the camera at (-4, 2.6, 2): over the target in x and z, and at
        // the target's 1 plus the head's 1.6 in height.
        Near(new Vector3(-4.3f, 1, 1.8f), hand.transform.parent.position);
        Near(new Vector3(-4, 2.6f, 2), Camera.main.transform.position);
        AssertNoErrors();
    }
}

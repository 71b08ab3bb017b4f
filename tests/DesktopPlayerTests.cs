/*
 * Drives the lobby scene's local desktop player with simulated mouse axes, keys and clicks, then
 * checks the results: its transform, held items, laser highlights, light, screenshots, footstep
 * audio and trigger filtering. Target places small box colliders that the player's interaction ray
 * can hit. Press and Click hold an input for one frame and release it for the next. Most tests
 * start from Player, which loads the lobby and returns the local FirstPersonController.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DesktopPlayerTests : GameTest
{
    /// <summary>
    /// A 0.2-unit box is small enough that the cup at x=2 and the button at x=2.5 stay separate
    /// targets along the player's line of sight.
    /// </summary>
    static T Target<T>(string name, Vector3 at) where T : Component => Spawn<T>(name, c =>
    {
        c.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        c.transform.position = at;
    });

    [Fact]
    public void LocalPlayerLooksWalksGrabsUsesAndReleases()
    {
        FirstPersonController fpc = Player();
        Transform hand = fpc.GetComponentInChildren<handFinder>().transform;
        fpc.setSensitivity(1.5f);
        Input.SetAxis("Mouse X", 30f); // 30 * 1.5 * lookSpeed 2 = 90 degrees: now facing +x
        Frames();
        Input.SetAxis("Mouse X", 0f);
        Input.SetAxis("Vertical", 1f);
        Frames(30); // half a second at moveSpeed 2
        Input.SetAxis("Vertical", 0f);
        Frames();
        Assert.Equal(90f, fpc.transform.eulerAngles.y, 2);
        // After turning to +x, half a second at speed 2 moves the player one unit, so (0, 0.7, 0)
        // becomes (1, 0.7, 0).
        Assert.True(fpc.transform.position == new Vector3(1f, 0.7f, 0f));

        // The cup sits one unit ahead of the player, who now faces +x, so the next click reaches
        // it.
        interactableObjectNetwork item = Target<interactableObjectNetwork>("Cup", new Vector3(2f, 0.7f, 0f));
        item.isGrabbable = true;
        ButtonEvent button = Target<ButtonEvent>("Button", new Vector3(2.5f, 0.7f, 0f));
        int pushes = 0;
        button.events.OnPush.AddListener(() => pushes++);
        Frames();
        Click();
        // Grabbing parents the item to the hand and makes its Rigidbody kinematic.
        Assert.Equal(hand, item.transform.parent);
        Assert.True(item.GetComponent<Rigidbody>().isKinematic);

        Press(KeyCode.E); // the held item sits at the hand, so the ray reaches the button behind it
        Assert.Equal(1, pushes);

        // A second click releases the item: it loses its parent and falls under gravity.
        Click();
        Assert.Null(item.transform.parent);
        Assert.True(item.GetComponent<Rigidbody>().useGravity);
        AssertNoErrors();
    }

    [Fact]
    public void LaserPointerHighlightsTheButtonItPointsAtAndClearsItWhenLeft()
    {
        FirstPersonController fpc = Player();
        GameObject laserGo = new GameObject("Laser");
        laserGo.transform.SetParent(fpc.transform, false);
        laserGo.AddComponent<LineRenderer>().positionCount = 3; // eye, middle point, end
        LaserPointer laser = laserGo.AddComponent<LaserPointer>();
        laser.followCamera = true;
        laser.range = 5f;
        // All layers, so the button's collider is never masked out of the laser's cast.
        laser.lm = Physics.AllLayers;
        ButtonEvent button = Target<ButtonEvent>("Button", new Vector3(0f, 0.7f, 2f));
        Text label = new GameObject("Label").AddComponent<Text>();
        label.transform.SetParent(button.transform, false);
        label.color = Color.white;
        // Two frames let the laser cast, pick the button as target and tint the label under it
        // with the button's highlight colour.
        Frames(2);
        Assert.Equal(button.gameObject, laser.target);
        Assert.Equal(button.highlightColor, label.color);

        // With a 5-unit range, a button 9 units ahead is missed, so the target clears and the
        // label turns white again.
        button.transform.position = new Vector3(0f, 0.7f, 9f); // out of range
        Frames();
        Assert.Null(laser.target);
        Assert.Equal(Color.white, label.color);
        AssertNoErrors();
    }

    [Fact]
    public void FlashlightScreenshotAndCrosshairFollowTheirKeys()
    {
        FirstPersonController fpc = Player();
        GameObject cam = fpc.GetComponentInChildren<Camera>().gameObject;
        Light torch = cam.AddComponent<Light>();
        cam.AddComponent<flashLight>();
        cam.AddComponent<ScreenShot>();
        CrossHair cross = cam.AddComponent<CrossHair>();
        cross.crosshairTexture = new Texture2D(32, 32);
        Frames();
        Assert.Contains(GUI.Drawn, d => d.image == cross.crosshairTexture && Mathf.Approximately(d.position.width, 19.2f));
        // The crosshair is drawn while HideCursor is false and left out once it is set.
        cross.HideCursor = true;
        Frames();
        Assert.DoesNotContain(GUI.Drawn, d => d.image == cross.crosshairTexture);

        // Each F press toggles the light: off, then on again.
        Press(KeyCode.F);
        Assert.False(torch.enabled);
        Press(KeyCode.F);
        Assert.True(torch.enabled);

        // The screenshot is written to the current directory, so the test switches into a fresh
        // temporary folder; finally restores the old directory and deletes the folder even if an
        // assertion fails.
        string dir = Directory.CreateTempSubdirectory("shots").FullName, old = Directory.GetCurrentDirectory();
        try
        {
            Directory.SetCurrentDirectory(dir);
            Press(KeyCode.P);
            byte[] png = File.ReadAllBytes(Assert.Single(Directory.GetFiles(dir, "*.png")));
            // Bytes 16 to 19 of a PNG hold the image width from its IHDR chunk, big-endian; the
            // expected width is 1920 times 4, which is 7680.
            Assert.Equal(1920 * 4, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
        }
        finally { Directory.SetCurrentDirectory(old); Directory.Delete(dir, true); }
        AssertNoErrors();
    }

    [Fact]
    public void FootstepsPlayOnlyWhileWalking()
    {
        FirstPersonController fpc = Player();
        footsteps steps = fpc.gameObject.AddComponent<footsteps>();
        steps.a = new GameObject("Feet").AddComponent<AudioSource>();
        // 4410 samples at 44100 Hz make a tenth-second step clip.
        steps.a.clip = AudioClip.Create("step", 4410, 1, 44100, false);
        Frames(60); // the first gap has passed, but standing still plays nothing
        Assert.False(steps.a.isPlaying);
        Input.SetAxis("Vertical", 1f);
        // Two frames of forward input are enough to start the step sound.
        Frames(2);
        Assert.True(steps.a.isPlaying);
        AssertNoErrors();
    }

    [Fact]
    public void TriggerEventFiresOnlyForTheLocalPlayer()
    {
        FirstPersonController local = Player();
        // A second instance of the desktop prefab is not the local player, so its collider must
        // not fire the zone.
        GameObject remote = Object.Instantiate(LobbyScene.NoVRPrefab);
        int entered = 0;
        playerTriggerEnterEvent zone = Spawn<playerTriggerEnterEvent>("Zone", z => z.events.OnEnter.AddListener(() => entered++));
        // OnTriggerEnter is invoked directly with each collider instead of waiting for physics
        // contact.
        zone.SendMessage("OnTriggerEnter", remote.GetComponent<Collider>());
        Assert.Equal(0, entered);
        zone.SendMessage("OnTriggerEnter", local.GetComponent<Collider>());
        Assert.Equal(1, entered);
        AssertNoErrors();
    }

    [Fact]
    public void NoVRCheckSwapsOnlyTheLocalPlayerForTheDesktopAvatar()
    {
        StartLobby();
        GameObject room = new GameObject("Room");
        // Make builds a VR player check under the room at (3, 0, 1) and marks it local or remote
        // before it wakes.
        noVRcheck Make(bool local) => Spawn<noVRcheck>("VRPlayer", c =>
        {
            c.noVRPrefab = LobbyScene.NoVRPrefab;
            c.SetLocalPlayer(local);
            c.transform.SetParent(room.transform, false);
            c.transform.position = new Vector3(3f, 0f, 1f);
        });
        noVRcheck mine = Make(true), theirs = Make(false);
        Frames();
        // The local check is gone after one frame and is compared with ==, which also treats a
        // destroyed Unity object as null; the remote one stays.
        Assert.True(mine == null);
        Assert.True(theirs != null);
        // The desktop avatar appears inside the same room parent at the check's position and is
        // the local player.
        FirstPersonController avatar = room.GetComponentInChildren<FirstPersonController>();
        Assert.True(avatar.isLocalPlayer);
        Assert.True(avatar.transform.position == new Vector3(3f, 0f, 1f));
        AssertNoErrors();
    }
}

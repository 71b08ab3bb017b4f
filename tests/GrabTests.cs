/*
 * Covers picking up, dropping and resetting networked grabbable items for a desktop player and a
 * VR hand, plus a player respawning after falling into a reset space. Item places a grabbable with
 * a box collider and network ID, and ResetButton gives ResetItemsButton the text label it is
 * spawned with. Trigger entries are sent directly with SendMessage. The lobby callback passed to
 * EnterRoom decides whether the local player owns a lobby, joins a remote one or carries a
 * respawner.
 */
using Steamworks;
using UnityEngine;
using VRTK;
using Xunit;

public class GrabTests : RoomPieceTest
{
    static interactableObjectNetwork Item(string name, Vector3 pos, int netID) =>
        Put<interactableObjectNetwork>(name, pos, i => { i.isGrabbable = true; i.GetComponent<networkGrabbable>().netID = netID; });

    static ResetItemsButton ResetButton() =>
        Spawn<ResetItemsButton>("ResetItems", b => new GameObject("Label").AddComponent<UnityEngine.UI.Text>().transform.SetParent(b.transform));

    [Fact]
    public void DesktopPickupCountsLoreAndAFallenItemComesBackWithOneTip()
    {
        FirstPersonController player = EnterRoom();
        // The game manager is where the fall tip is read back through getTip.
        GameManager game = Spawn<GameManager>("GameManager", g => g.GetComponent<networkTimeAndHelp>().netID = 30);
        var diary = Item("Diary", new Vector3(0, 0.7f, 1), 31);
        diary.showTipOnFall = true;
        // The diary is this room's only lore item, so picking it up awards the lore achievement.
        Spawn<Room1AchievementController>("RoomAchievements", a => a.achConfig.loreItems = new[] { diary.gameObject });
        int pickups = 0;
        diary.OnPickUp.AddListener(() => pickups++);
        Rigidbody rb = diary.GetComponent<Rigidbody>();
        Frames(1);

        // The diary sits one unit ahead of the spawn point at eye height, where a click reaches
        // it.
        Click();
        Assert.Equal(player.GetComponentInChildren<handFinder>().transform, diary.transform.parent);
        Assert.True(rb.isKinematic);
        Assert.False(rb.useGravity);
        Assert.Equal(1, pickups);
        Assert.Contains("ACH_LORE_COLD_AS_ICE", SteamStandIn.Achievements);

        Click();
        Assert.Null(diary.transform.parent);
        Assert.True(rb.useGravity);
        Assert.False(rb.isKinematic);

        Collider pit = new GameObject("Pit") { tag = "resetSpace" }.AddComponent<BoxCollider>();
        // Each of two falls returns the diary to where it started and zeroes its velocity, but
        // only the first one yields the lost-items tip.
        for (int fall = 0; fall < 2; fall++)
        {
            diary.transform.position = new Vector3(0, -30, 0);
            rb.velocity = Vector3.down * 9;
            diary.SendMessage("OnTriggerEnter", pit);
            Near(new Vector3(0, 0.7f, 1), diary.transform.position);
            Assert.Equal(Vector3.zero, rb.velocity);
            Assert.Equal(fall == 0 ? LocalizationManager.instance.GetLocalizedValue("TutorialManager.NoVR.LostItems") : "", game.getTip());
        }
        AssertNoErrors();
    }

    [Fact]
    public void VrTouchOutlinesAndGrabHoldsUntilReleased()
    {
        VRTK_InteractTouch hand = VrHand();
        var grab = hand.GetComponent<VRTK_InteractGrab>();
        // Network ID 0 here; the VR tests use no network messages.
        var cup = Item("Cup", new Vector3(1, 0, 0), 0);
        new GameObject("Mesh").AddComponent<MeshRenderer>().transform.SetParent(cup.transform);
        int pickups = 0;
        cup.OnPickUp.AddListener(() => pickups++);
        Frames(1);

        // Touching highlights the cup's Outline, found on the child renderer; stopping the touch
        // clears the highlight.
        hand.ForceTouch(cup.gameObject);
        cakeslice.Outline outline = cup.GetComponentInChildren<cakeslice.Outline>();
        Assert.True(outline.IsHighlighted);
        grab.AttemptGrab();
        Assert.Equal(hand.transform, cup.transform.parent);
        Assert.Equal(1, pickups);
        // ForceRelease drops the cup, leaving it unparented and no longer grabbed.
        grab.ForceRelease();
        Assert.Null(cup.transform.parent);
        Assert.False(cup.IsGrabbed());
        hand.ForceStopTouching();
        Assert.False(outline.IsHighlighted);
        AssertNoErrors();
    }

    [Fact]
    public void OwnersResetButtonPutsMovedItemsBackEvenFromTheHand()
    {
        // Creating the lobby from the lobby scene makes the local player its owner, which the
        // reset button requires.
        FirstPersonController player = EnterRoom(() => Net.CreateLobby());
        Assert.True(Net.IsLocalOwner());
        var held = Item("Held", new Vector3(0, 0.7f, 1), 40);
        var thrown = Item("Thrown", new Vector3(2, 0, 2), 41);
        ResetItemsButton button = ResetButton();
        Frames(1);
        // The click picks up the item one unit ahead, so the reset must also take it out of the
        // hand.
        Click();
        thrown.transform.position = new Vector3(9, 0, 9);

        // Reset puts both items back at their start positions and detaches the held one.
        button.Use();
        Near(new Vector3(0, 0.7f, 1), held.transform.position);
        Assert.Null(held.transform.parent);
        Near(new Vector3(2, 0, 2), thrown.transform.position);
        Assert.True(thrown.GetComponent<Rigidbody>().isKinematic); // frozen until grabbed again
        Click(); // the hand was emptied: this grabs the item again
        Assert.Equal(player.GetComponentInChildren<handFinder>().transform, held.transform.parent);
        AssertNoErrors();
    }

    [Fact]
    public void MembersResetButtonDoesNothing()
    {
        var (owner, lobby) = RemoteLobby("Ann");
        // Joining Ann's lobby makes the local player a member, not the owner, so Use leaves the
        // moved item where it is.
        EnterRoom(() => Net.JoinLobby(lobby.m_SteamID));
        Assert.True(Net.GetInLobby());
        var thrown = Item("Thrown", new Vector3(2, 0, 2), 41);
        ResetItemsButton button = ResetButton();
        Frames(1);
        thrown.transform.position = new Vector3(9, 0, 9);
        button.Use();
        Near(new Vector3(9, 0, 9), thrown.transform.position);
        AssertNoErrors();
    }

    [Fact]
    public void LocalPlayerFallingIntoResetSpaceRespawns()
    {
        // The respawner is added to the desktop prefab before the room loads, so the spawned
        // player carries it.
        FirstPersonController player = EnterRoom(() => LobbyScene.NoVRPrefab.AddComponent<respawner>());
        // A SpawnPoint-tagged object at (3, 0, 3) is where the player reappears.
        new GameObject("Spawn") { tag = "SpawnPoint" }.transform.position = new Vector3(3, 0, 3);
        Color sky = RenderSettings.ambientSkyColor;
        Frames(1);
        // After the respawn the ambient sky colour is back to the value read before this red one
        // was set.
        RenderSettings.ambientSkyColor = Color.red;
        player.transform.position = new Vector3(0, -40, 0);

        // An untagged collider leaves the player where it is; only the resetSpace-tagged pit moves
        // it.
        player.SendMessage("OnTriggerEnter", new GameObject("Water").AddComponent<BoxCollider>());
        Near(new Vector3(0, -40, 0), player.transform.position);
        player.SendMessage("OnTriggerEnter", new GameObject("Pit") { tag = "resetSpace" }.AddComponent<BoxCollider>());
        Near(new Vector3(3, 0, 3), player.transform.position);
        Assert.Equal(sky, RenderSettings.ambientSkyColor);
        AssertNoErrors();
    }
}

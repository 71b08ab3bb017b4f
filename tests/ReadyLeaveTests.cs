/*
 * Exercises the in-lobby ready flow and the ways out of a lobby or room through the menu
 * controllers. It covers ready marks, the DLC check that opens a store page, the ready cooldown,
 * room starts by owner and member, and leaving from the lobby menu, the in-room options menu and
 * the tutorial. In these tests DLC 1001 goes with the first room and 1002 with the second, so each
 * test marks the matching one owned before a start. LeaveMenu builds the in-room options menu, and
 * ReadyMark reads the ready text beside a member's name in the lobby UI.
 */
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ReadyLeaveTests : LobbyTest
{
    /// <summary>The in-room options menu, open: one LeaveButton entry and its confirm box.</summary>
    static OptionsMenu LeaveMenu()
    {
        OptionsMenu om = MenuRig.Build(MenuRig.Entry<LeaveButton>("Leave"));
        om.gameObject.SetActive(true); // the player opens it
        Frames(1);
        return om;
    }

    /// <summary>
    /// Picks the member view whose first TextMesh ends with the name and returns its second
    /// TextMesh; Single throws if no view or several views match.
    /// </summary>
    static string ReadyMark(string name) => Menu<InLobbyController>().GetComponentsInChildren<MemberView>()
        .Select(v => v.GetComponentsInChildren<TextMesh>()).Single(t => t[0].text.EndsWith(name))[1].text;

    static void OwnDlc() => SteamStandIn.MarkDlcOwned(new AppId_t(1001));

    [Fact]
    public void MemberReadyIsShownToAllAsR()
    {
        StartLobby();
        var (owner, lobby) = JoinRemoteLobby();
        SteamStandInUser bob = SteamStandIn.AddUser("Bob");
        bob.JoinLobby(lobby);
        OwnDlc();
        Seconds(1);

        Menu<InLobbyController>().readyButton();
        bob.SetMemberData(lobby, "ready", "t");
        Frames(3);
        Assert.Equal("t", SteamMatchmaking.GetLobbyMemberData(lobby, Me, "ready"));
        Assert.Equal("R", ReadyMark("Player"));
        Assert.Equal("R", ReadyMark("Bob"));
        // Ann, the owner, never set ready, so her mark is empty.
        Assert.Equal("", ReadyMark("Ann"));
        AssertNoErrors();
    }

    [Fact]
    public void ReadyNeedsDlcAndWaitsOutCooldown()
    {
        StartLobby();
        var (owner, lobby) = JoinRemoteLobby();
        Seconds(1);
        InLobbyController ui = Menu<InLobbyController>();

        ui.readyButton();
        Frames(2);
        // Without DLC 1001 the ready button opens its store page and leaves ready at f.
        Assert.Contains("store:1001", SteamStandIn.Overlays);
        Assert.Equal("f", SteamMatchmaking.GetLobbyMemberData(lobby, Me, "ready"));

        OwnDlc();
        ui.readyButton();
        Frames(2);
        ui.readyButton(); // within the one-second cooldown: ignored
        Frames(2);
        Assert.Equal("t", SteamMatchmaking.GetLobbyMemberData(lobby, Me, "ready"));
        // A second later the cooldown has passed and the toggle turns ready back to f.
        Seconds(1);
        ui.readyButton();
        Frames(2);
        Assert.Equal("f", SteamMatchmaking.GetLobbyMemberData(lobby, Me, "ready"));
        AssertNoErrors();
    }

    [Fact]
    public void OwnerStartsChosenRoomOnlyWithDlc()
    {
        StartLobby();
        CSteamID lobby = CreateOwnLobby();
        // Room index 0 is published as level 2, which loads scene 2 and needs DLC 1001.
        RoomSelector.S.SetRoomAndSend(0);
        Frames(2);

        Menu<InLobbyController>().readyButton();
        Frames(2);
        Assert.Contains("store:1001", SteamStandIn.Overlays);
        Assert.Equal("f", Data(lobby, "gameStarted"));
        // Without the DLC the owner's press opens the store, while gameStarted stays f and scene 0
        // stays loaded.
        Assert.Equal(0, Scene);

        OwnDlc();
        Menu<InLobbyController>().readyButton();
        Frames(2);
        Assert.Equal("t", Data(lobby, "gameStarted"));
        Assert.Equal(2, Scene);
        AssertNoErrors();
    }

    [Fact]
    public void MemberFollowsOwnerIntoRoomAndBack()
    {
        StartLobby();
        // Level 3 needs DLC 1002 and loads scene 3.
        var (owner, lobby) = JoinRemoteLobby(3);
        SteamStandIn.MarkDlcOwned(new AppId_t(1002));

        owner.SetLobbyData(lobby, "gameStarted", "t");
        Frames(3);
        Assert.Equal(3, Scene);
        owner.SetLobbyData(lobby, "gameStarted", "f");
        Frames(3);
        // Setting gameStarted back to f returns the member to scene 0, still in the lobby.
        Assert.Equal(0, Scene);
        Assert.True(Net.GetInLobby());
        AssertNoErrors();
    }

    [Fact]
    public void MemberWithoutDlcGetsStoreInsteadOfRoom()
    {
        StartLobby();
        var (owner, lobby) = JoinRemoteLobby();
        owner.SetLobbyData(lobby, "gameStarted", "t");
        Frames(3);
        Assert.Equal(0, Scene);
        Assert.Contains("store:1001", SteamStandIn.Overlays);
        AssertNoErrors();
    }

    [Fact]
    public void LeaveButtonTakesMemberOutOfLobby()
    {
        StartLobby();
        var (owner, lobby) = JoinRemoteLobby();
        Assert.NotNull(PlayerManager.S.GetPlayer(owner.Id.m_SteamID));

        Menu<InLobbyController>().leaveButton();
        Frames(3);
        Assert.False(Net.GetInLobby());
        // Ann is the one member left.
        Assert.Equal(1, SteamMatchmaking.GetNumLobbyMembers(lobby));
        Assert.True(Menu<LobbyListController>().gameObject.activeSelf);
        Assert.False(Menu<InLobbyController>().gameObject.activeSelf);
        // Leaving also removes the remote avatars.
        Assert.Null(PlayerManager.S.GetPlayer(owner.Id.m_SteamID));
        AssertNoErrors();
    }

    [Fact]
    public void LeaveFromRoomMenuReturnsToLobbyScene()
    {
        StartLobby();
        var (owner, lobby) = JoinRemoteLobby();
        OwnDlc();
        owner.SetLobbyData(lobby, "gameStarted", "t");
        Frames(3);
        GameObject options = new GameObject("Options");
        // The controller is added while its object is inactive, so Unity runs its Awake and
        // OnEnable when the object is switched on, after MenuRig.Sounds has set it up.
        options.SetActive(false);
        MenuRig.Sounds(options);
        OptionsMenuController menu = options.AddComponent<OptionsMenuController>();
        options.SetActive(true);
        Frames(1);

        menu.OnLeaveButton();
        Frames(3);
        Assert.Equal(0, Scene);
        Assert.False(Net.GetInLobby());
        Assert.Equal(1, SteamMatchmaking.GetNumLobbyMembers(lobby));
        AssertNoErrors();
    }

    [Fact]
    public void OwnersLeaveSendsEveryoneBackAfterConfirm()
    {
        StartLobby();
        CSteamID lobby = CreateOwnLobby();
        SteamStandIn.AddUser("Bob").JoinLobby(lobby);
        RoomSelector.S.SetRoomAndSend(0);
        OwnDlc();
        Frames(2);
        Menu<InLobbyController>().readyButton();
        Frames(3);
        OptionsMenu menu = LeaveMenu();

        menu.Setanduse(0); // LeaveButton asks for confirmation
        menu.Unuse();      // cancel
        Frames(2);
        // Cancelling keeps everyone in the room.
        Assert.Equal(2, Scene);

        menu.Setanduse(0);
        menu.Use();        // OK
        Frames(3);
        // The owner's confirmed leave clears gameStarted, so everyone returns to scene 0 while the
        // lobby stays joined.
        Assert.Equal("f", Data(lobby, "gameStarted"));
        Assert.Equal(0, Scene);
        Assert.True(Net.GetInLobby());
        AssertNoErrors();
    }

    [Fact]
    public void TutorialLoadsAndLeavingRecordsIt()
    {
        StartLobby();
        Menu<LobbyListController>().tutorialButton();
        Frames(2);
        Assert.Equal(1, Scene);
        // With a tutorialManager present, a confirmed leave stores playedKey as 1 and returns to
        // scene 0.
        new GameObject("Tutorial").AddComponent<tutorialManager>();
        OptionsMenu menu = LeaveMenu();

        menu.Setanduse(0);
        menu.Use();
        Frames(3);
        Assert.Equal(1, PlayerPrefs.GetInt(tutorialManager.playedKey, 0));
        Assert.Equal(0, Scene);
        AssertNoErrors();
    }
}

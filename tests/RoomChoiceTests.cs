/*
 * Covers room selection: the owner picks a room or goes back to the list, members follow the
 * lobby's level and cannot pick, and DLC ownership drives the store page and the buy button. Room
 * index n is published as level n + 2, with -1 for the room list, and a member's details panel
 * follows that value. LobbyTest holds the helpers that the lobby test classes share.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Lobby helpers shared by the room, ready/leave and player sync tests.</summary>
public abstract class LobbyTest : GameTest
{
    protected static CSteamID Me => SteamStandIn.LocalUser.Id;
    protected static int Scene => SceneManager.GetActiveScene().buildIndex;

    protected static string Data(CSteamID lobby, string key) => SteamMatchmaking.GetLobbyData(lobby, key);

    /// <summary>
    /// activeSelf is the object's own flag and ignores whether its parents are active.
    /// </summary>
    protected static bool Shown(GameObject go) => go.activeSelf;
}

public class RoomChoiceTests : LobbyTest
{
    static RoomSelector Rooms => RoomSelector.S;

    [Fact]
    public void OwnerPicksRoomAndBackToList()
    {
        StartLobby();
        CSteamID lobby = CreateOwnLobby();

        // Index 1 is published as level 3, and its description comes from Lobby.Room2.
        Rooms.SetRoomAndSend(1);
        Frames(2);
        Assert.Equal("3", Data(lobby, "level"));
        Assert.True(Shown(Rooms.RoomDetails[1]) && Shown(Rooms.BackButton));
        Assert.False(Shown(Rooms.RoomDetails[0]) || Shown(Rooms.RoomMenu));
        Assert.Equal(LocalizationManager.instance.GetLocalizedValue("Lobby.Room2"), Rooms.roomDescription.text);

        Rooms.ShowRoomMenuAndSend();
        Frames(2);
        // A level of -1 marks the room list, with no description shown.
        Assert.Equal("-1", Data(lobby, "level"));
        Assert.True(Shown(Rooms.RoomMenu));
        Assert.False(Shown(Rooms.RoomDetails[1]) || Shown(Rooms.BackButton));
        Assert.Equal("", Rooms.roomDescription.text);
        AssertNoErrors();
    }

    [Fact]
    public void MemberFollowsLobbyLevelAndCannotPick()
    {
        StartLobby();
        // Level 2 maps to room index 0.
        var (owner, lobby) = JoinRemoteLobby(2);
        Assert.True(Shown(Rooms.RoomDetails[0]));
        SteamStandIn.MarkDlcOwned(new AppId_t(1001));
        Seconds(1);
        Menu<InLobbyController>().readyButton();
        Assert.Equal("t", SteamMatchmaking.GetLobbyMemberData(lobby, Me, "ready"));

        owner.SetLobbyData(lobby, "level", "4");
        Frames(2);
        Assert.True(Shown(Rooms.RoomDetails[2]));
        Assert.Equal("f", SteamMatchmaking.GetLobbyMemberData(lobby, Me, "ready")); // a new room clears ready
        Assert.False(Shown(Rooms.RoomDetails[0]));

        // A member's own pick is ignored, locally and in the lobby.
        Rooms.SetRoomAndSend(0);
        Rooms.ShowRoomMenuAndSend();
        Frames(2);
        // The lobby keeps Ann's level 4, and the member still shows room index 2.
        Assert.Equal("4", Data(lobby, "level"));
        Assert.True(Shown(Rooms.RoomDetails[2]));

        owner.SetLobbyData(lobby, "level", "-1");
        Frames(2);
        Assert.True(Shown(Rooms.RoomMenu));
        Assert.False(Shown(Rooms.RoomDetails[2]));
        AssertNoErrors();
    }

    [Fact]
    public void StorePageAndOwnershipOfChosenRoom()
    {
        StartLobby();
        Rooms.SetRoomAndSend(0); // outside a lobby the choice is local
        Frames(1);
        Assert.True(Shown(Rooms.RoomDetails[0]));
        Assert.False(Rooms.ownsCurrent());
        DisableIfOwned buy = Spawn<DisableIfOwned>("BuyButton");
        Assert.True(buy.gameObject.activeSelf);

        Rooms.showStorePage();
        Assert.Contains("store:1001", SteamStandIn.Overlays);

        SteamStandIn.MarkDlcOwned(new AppId_t(1001));
        Assert.True(Rooms.ownsCurrent());
        // The button checks when it is enabled, so switching it off and on makes it check again
        // and hide itself now that the DLC is owned.
        buy.gameObject.SetActive(false);
        buy.gameObject.SetActive(true);
        Assert.False(buy.gameObject.activeSelf);
        AssertNoErrors();
    }
}

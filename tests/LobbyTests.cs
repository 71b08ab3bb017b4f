/*
 * Drives the lobby menus, the list of joinable lobbies and the in-lobby screen against
 * SteamStandIn users and lobbies. It checks results through SteamMatchmaking lobby data, the Net
 * state, the shown ServerView and MemberView rows, and the P2P packets each user reads.
 * RemoteLobby creates a lobby owned by a new user and returns that user and the lobby, while
 * CreateOwnLobby makes the local player the owner. Most actions need a few Frames before their
 * callbacks are reflected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

public class LobbyTests : GameTest
{
    static LobbyListController List => Menu<LobbyListController>();

    static InLobbyController InLobby => Menu<InLobbyController>();

    /// <summary>
    /// The local user's id, written into the kick packet built by hand.
    /// </summary>
    static ulong Me => SteamStandIn.LocalUser.Id.m_SteamID;

    /// <summary>Shown lobby rows top to bottom as "name/members".</summary>
    static string[] Rows() => UnityEngine.Object.FindObjectsOfType<ServerView>().OrderBy(r => r.transform.localPosition.y)
        .Select(r => r.nameMesh.text + "/" + r.memberCountMesh.text).ToArray();

    static MemberView[] Members() => UnityEngine.Object.FindObjectsOfType<MemberView>();

    /// <summary>Shown members as "name|ready mark".</summary>
    static string[] MemberTexts() => Members().Select(m => string.Join("|", m.GetComponentsInChildren<TextMesh>().Select(t => t.text))).ToArray();

    /// <summary>The P2P kick the owner's game sends: target 1 (P2PManager), type 0, kicked id.</summary>
    static bool IsKick(byte[] p, ulong id) => p.Length == 20 && BitConverter.ToInt32(p, 0) == 1 && BitConverter.ToUInt64(p, 4) == 0 && BitConverter.ToUInt64(p, 12) == id;

    [Fact]
    public void RefreshListsJoinableLobbiesFourAtATime()
    {
        StartLobby();
        CSteamID[] lobbies = new[] { "A", "B", "C", "D", "E", "F" }.Select(n => RemoteLobby(n).lobby).ToArray();
        // Guest's join makes A the only lobby with two members.
        SteamStandIn.AddUser("Guest").JoinLobby(lobbies[0]);
        var (hidden, priv) = RemoteLobby("Private");
        // Lobbies marked invite-only or game-started are left out of the list below.
        hidden.SetLobbyData(priv, "inviteOnly", "t");
        var (busy, started) = RemoteLobby("Busy");
        busy.SetLobbyData(started, "gameStarted", "t");

        List.refreshButton();
        Frames(3);
        // Six joinable lobbies but only four rows, starting from the first.
        Assert.Equal(new[] { "A's game/2", "B's game/1", "C's game/1", "D's game/1" }, Rows());

        // Each upButton shifts the window by one lobby. After two shifts it shows C to F, and a
        // third does nothing because F is last.
        List.upButton(); Frames(1);
        List.upButton(); Frames(1);
        List.upButton(); Frames(1); // already at the end
        Assert.Equal(new[] { "C's game/1", "D's game/1", "E's game/1", "F's game/1" }, Rows());
        List.downButton(); Frames(1);
        Assert.Equal(new[] { "B's game/1", "C's game/1", "D's game/1", "E's game/1" }, Rows());

        // Exit quits only on two clicks in a row.
        List.exitButton();
        // Any other button press between the two exit clicks resets the count, so the next exit
        // click does not quit.
        List.refreshButton();
        List.exitButton();
        Assert.False(EngineHost.QuitRequested);
        List.exitButton();
        Assert.True(EngineHost.QuitRequested);
        AssertNoErrors();
    }

    [Fact]
    public void CreateButtonMakesOwnLobbyAndListsMembers()
    {
        StartLobby();
        CSteamID lobby = CreateOwnLobby();
        Assert.True(Net.GetInLobby());
        Assert.True(Net.IsLocalOwner());
        Assert.True(InLobby.gameObject.activeSelf);
        Assert.False(List.gameObject.activeSelf);
        Assert.Equal("Player's game", SteamMatchmaking.GetLobbyData(lobby, "name"));
        // Defaults for a new lobby: level -1, public, not a challenge, with hints and time mode
        // on.
        Assert.Equal(-1, Net.GetLevel());
        Assert.Equal("f", SteamMatchmaking.GetLobbyData(lobby, "inviteOnly"));
        Assert.False(Net.isChallenge);
        Assert.True(Net.hintsAllowed && Net.timeMode);
        // The member row is the name followed by an empty ready mark.
        Assert.Equal(new[] { "Owner: Player|" }, MemberTexts());

        SteamStandInUser bob = SteamStandIn.AddUser("Bob");
        bob.JoinLobby(lobby);
        Frames(3);
        // Setting the member's "ready" data to "t" shows R next to the name.
        bob.SetMemberData(lobby, "ready", "t");
        Frames(3);
        Assert.Equal(new[] { "Owner: Player|", "Bob|R" }, MemberTexts());
        AssertNoErrors();
    }

    [Fact]
    public void JoiningListedLobbyShowsRoomAndSendsPlayerData()
    {
        StartLobby();
        var (bob, lobby) = RemoteLobby("Bob");
        List.refreshButton();
        Frames(3);
        UnityEngine.Object.FindObjectOfType<ServerView>().joinLobby();
        Frames(3);

        Assert.True(Net.GetInLobby());
        Assert.False(Net.IsLocalOwner());
        RoomSelector rooms = RoomSelector.S;
        // A joining client sees the details for room index 0 and its localized description, not
        // the room menu.
        Assert.True(rooms.RoomDetails[0].activeSelf);
        Assert.False(rooms.RoomMenu.activeSelf);
        Assert.Equal(LocalizationManager.instance.GetLocalizedValue("Lobby.Room1"), rooms.roomDescription.text);
        Assert.Equal(new[] { "Owner: Bob|", "Player|" }, MemberTexts());

        Seconds(1);
        List<byte[]> sent = bob.ReadP2P().Select(p => p.data).ToList();
        // Within a second the owner has received a packet whose first two 4-byte ints are both 1.
        Assert.Contains(sent, p => BitConverter.ToInt32(p, 0) == 1 && BitConverter.ToInt32(p, 4) == 1);
        AssertNoErrors();
    }

    [Fact]
    public void InviteOnlyLobbyIsJoinedOnlyThroughInvite()
    {
        StartLobby();
        var (bob, lobby) = RemoteLobby("Bob");
        bob.SetLobbyData(lobby, "inviteOnly", "t");
        var (carol, started) = RemoteLobby("Carol");
        carol.SetLobbyData(started, "gameStarted", "t");

        Net.JoinLobby(lobby.m_SteamID);
        Frames(3);
        Assert.False(Net.GetInLobby());
        Assert.Equal(new[] { "Error: Was unable to join lobby" }, UnityEngine.Debug.Logs.Where(l => l.StartsWith("Error:")));
        Net.JoinLobby(started.m_SteamID);
        Frames(3);
        Assert.False(Net.GetInLobby());
        // The refused join adds no member, so the started lobby still holds only Carol.
        Assert.Equal(1, SteamMatchmaking.GetNumLobbyMembers(started));

        bob.InviteLocal(lobby);
        Frames(4);
        Assert.True(Net.GetInLobby());
        Assert.Equal(bob.Id.m_SteamID, Net.GetOwner());
        Assert.Equal(new[] { "Owner: Bob|", "Player|" }, MemberTexts());
        // Only the invite-only refusal logged an error. The game-started refusal logged none.
        Assert.Single(UnityEngine.Debug.Logs, l => l.StartsWith("Error:"));
    }

    [Fact]
    public void OwnerChangesSettingsInvitesAndKicks()
    {
        StartLobby();
        CSteamID lobby = CreateOwnLobby();
        SteamStandInUser bob = SteamStandIn.AddUser("Bob");
        bob.JoinLobby(lobby);
        Frames(3);

        InLobbyController menu = InLobby;
        // Each toggle flips one of the defaults checked in
        // CreateButtonMakesOwnLobbyAndListsMembers.
        menu.togglePrivacy();
        menu.toggleChallenge();
        menu.toggleHints();
        menu.toggleTime();
        Frames(2);
        Assert.Equal("t", SteamMatchmaking.GetLobbyData(lobby, "inviteOnly"));
        Assert.True(Net.isChallenge);
        Assert.False(Net.hintsAllowed);
        Assert.False(Net.timeMode);

        menu.invitePrompt();
        Assert.Equal(new[] { "invite:" + lobby }, SteamStandIn.Overlays);

        // Empties Bob's queue so the next read holds only what the kick sends.
        bob.ReadP2P();
        Members().Single(m => m.MemberID == bob.Id.m_SteamID).kickPlayer();
        Assert.Contains(bob.ReadP2P(), p => IsKick(p.data, bob.Id.m_SteamID));
        AssertNoErrors();
    }

    [Fact]
    public void NonOwnerIsIgnoredAndOwnersKickMakesClientLeave()
    {
        StartLobby();
        var (bob, lobby) = RemoteLobby("Bob");
        SteamStandInUser carol = SteamStandIn.AddUser("Carol");
        carol.JoinLobby(lobby);
        Net.JoinLobby(lobby.m_SteamID);
        Frames(3);
        Assert.True(Net.GetInLobby());

        InLobbyController menu = InLobby;
        menu.togglePrivacy();
        menu.toggleChallenge();
        menu.toggleHints();
        menu.toggleTime();
        menu.invitePrompt();
        // As a non-owner, none of these calls changes lobby data or the Net settings, opens an
        // overlay or sends a kick.
        Members().Single(m => m.MemberID == carol.Id.m_SteamID).kickPlayer();
        Frames(2);
        Assert.Equal("f", SteamMatchmaking.GetLobbyData(lobby, "inviteOnly"));
        Assert.False(Net.isChallenge);
        Assert.True(Net.hintsAllowed && Net.timeMode);
        Assert.Empty(SteamStandIn.Overlays);
        Assert.DoesNotContain(carol.ReadP2P(), p => IsKick(p.data, carol.Id.m_SteamID));

        // Only the owner's kick counts.
        byte[] kick = new byte[20];
        // Built to the IsKick layout with the local player as the kicked id. The 8 bytes at offset
        // 4 stay zero.
        BitConverter.GetBytes(1).CopyTo(kick, 0);
        BitConverter.GetBytes(Me).CopyTo(kick, 12);
        // Carol is not the owner, so her kick is ignored.
        carol.SendP2P(SteamStandIn.LocalUser.Id, kick);
        Frames(2);
        Assert.True(Net.GetInLobby());

        bob.SendP2P(SteamStandIn.LocalUser.Id, kick);
        Frames(3);
        Assert.False(Net.GetInLobby());
        // The local player has left, and Bob and Carol remain in the lobby.
        Assert.Equal(2, SteamMatchmaking.GetNumLobbyMembers(lobby));
        Assert.True(List.gameObject.activeSelf);
        AssertNoErrors();
    }
}

/*
 * Drives the older lobby stack: a lobby client wired to a P2P manager through the scene's
 * persistent events. It covers the tutorial redirect, lobby creation and start, pose exchange,
 * kicks, join rules and the ready cooldown. StartOldLobby installs a scene builder, loads scene 0
 * and lets three frames pass. Each test then acts as the local user or as remote users created
 * through SteamStandIn, stepping frames or seconds before it asserts. The Server and P2P accessors
 * read singletons, so the same objects are checked before and after a scene change.
 */
using System;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class OldLobbyTests : GameTest
{
    static lobbyNoLobbyServer Server => lobbyNoLobbyServer.instance;
    static p2pNoLobbyManager P2P => p2pNoLobbyManager.instance;
    static CSteamID Me => SteamStandIn.LocalUser.Id;
    static int Scene => SceneManager.GetActiveScene().buildIndex;

    /// <summary>The older lobby scene: lobby client and P2P manager wired by the scene's events (both kept
    /// across scenes), the tutorial check, and a spawn point in every scene.</summary>
    static void StartOldLobby(bool tutorialPlayed = true)
    {
        // When tutorialPlayed is false the key is left unset, which is what sends a new player to
        // scene 1.
        if (tutorialPlayed) PlayerPrefs.SetInt(tutorialManager.playedKey, 1);
        LobbyScene.Install(); // player prefabs
        // The builder runs for each loaded scene. It adds a spawn point and a tutorial forcer
        // every time, while the early return on an existing Server keeps the scene-surviving
        // client and manager from being spawned twice.
        EngineHost.SceneBuilder = i =>
        {
            new GameObject("Spawn").tag = "SpawnPoint";
            new GameObject("TutorialForcer").AddComponent<tutorialForcer>();
            if (Server) return;
            // The P2P manager is spawned first so the lobby's four persistent listeners can point
            // at its handlers.
            p2pNoLobbyManager p2p = Spawn<p2pNoLobbyManager>("P2P", m =>
            {
                m.NoVRPrefab = LobbyScene.NoVRPrefab;
                m.VRLocalPrefab = LobbyScene.VRLocalPrefab;
                m.VROtherPrefab = LobbyScene.VROtherPrefab;
            });
            Spawn<lobbyNoLobbyServer>("Lobby", s =>
            {
                s.myEvents.OnJoinLobby.AddPersistentListener(p2p.OnJoinLobbySendHandshakes);
                s.myEvents.OnPlayerChange.AddPersistentListener(p2p.OnPlayerChange);
                s.myEvents.OnLobbyInfo.AddPersistentListener(p2p.OnLobbyInfo);
                s.myEvents.OnExitLobby.AddPersistentListener(p2p.OnExitLobby);
            });
        };
        SceneManager.LoadScene(0);
        // Three frames give the scene's objects time to start and the tutorial check time to run
        // before any test asserts.
        Frames(3);
    }

    /// <summary>
    /// Single throws unless exactly one local FirstPersonController exists, so reading it also
    /// checks that no duplicate local player was spawned.
    /// </summary>
    static FirstPersonController LocalPlayer => UnityEngine.Object.FindObjectsOfType<FirstPersonController>().Single(f => f.isLocalPlayer);


    [Fact]
    public void NewPlayerIsSentToTutorialFirst()
    {
        StartOldLobby(tutorialPlayed: false);
        Assert.Equal(1, Scene);
        Assert.NotNull(LocalPlayer);
        AssertNoErrors();
    }

    [Fact]
    public void OwnerCreatesLobbyAndStartsWhenAllReady()
    {
        StartOldLobby();
        Assert.Equal(0, Scene);
        Server.CreateLobby();
        Frames(3);
        CSteamID lobby = Server.getCurrLobby();
        Assert.True(Server.getInLobby());
        Assert.Equal("Player's game", SteamMatchmaking.GetLobbyData(lobby, "name"));

        SteamStandInUser bob = SteamStandIn.AddUser("Bob");
        bob.JoinLobby(lobby);
        bob.SetMemberData(lobby, "ready", "f");
        Frames(3);
        Assert.NotNull(P2P.getPlayerByID(bob.Id.m_SteamID));
        // The manager keeps an avatar for the remote member Bob but none for the local user.
        Assert.Null(P2P.getPlayerByID(Me.m_SteamID));
        Server.ToggleReady();
        Frames(3);
        // With Bob not ready, the owner's toggle does not start the game.
        Assert.Equal("f", SteamMatchmaking.GetLobbyData(lobby, "gameStarted"));

        bob.SetMemberData(lobby, "ready", "t");
        Frames(2);
        Server.ToggleReady();
        Frames(3);
        Assert.Equal("t", SteamMatchmaking.GetLobbyData(lobby, "gameStarted"));
        // Once Bob is ready the owner's toggle sets gameStarted to t and loads the room, scene 2,
        // and Bob's avatar survives the scene change.
        Assert.Equal(2, Scene);
        Assert.NotNull(P2P.getPlayerByID(bob.Id.m_SteamID));
        AssertNoErrors();
    }

    [Fact]
    public void MemberSyncsPosesAndLeavesWhenOwnerKicks()
    {
        StartOldLobby();
        var (ann, lobby) = RemoteLobby("Ann");
        SteamStandInUser bob = SteamStandIn.AddUser("Bob");
        bob.JoinLobby(lobby);
        Server.JoinLobby(lobby);
        Frames(3);
        Assert.True(Server.getInLobby());
        playerWrapper annAvatar = P2P.getPlayerByID(ann.Id.m_SteamID);
        LocalPlayer.transform.position = new Vector3(1, 2, 3);

        // Old pose layout: a two-byte ushort type 1, then five floats (x, y, z and two angles), 2
        // + 5 × 4 = 22 bytes.
        float[] pose = { 4, 0, 5, 10, 90 };
        byte[] packet = new byte[2 + 20];
        BitConverter.GetBytes((ushort)1).CopyTo(packet, 0);
        Buffer.BlockCopy(pose, 0, packet, 2, 20);
        ann.SendP2P(Me, packet);
        Seconds(1.5f);
        Assert.True(Vector3.Distance(new Vector3(4, 0, 5), annAvatar.transform.position) < 1e-3f);
        // Among the packets the local client sent Ann, the last type-1 packet carries the local
        // position as the three floats after the two-byte header.
        byte[] sent = ann.ReadP2P().Select(p => p.data).Last(d => BitConverter.ToUInt16(d, 0) == 1);
        Assert.Equal(new float[] { 1, 2, 3 }, Enumerable.Range(0, 3).Select(i => BitConverter.ToSingle(sent, 2 + 4 * i)));

        // A kick is a lobby chat message holding the eight bytes of the target's Steam ID.
        byte[] kick = BitConverter.GetBytes(Me.m_SteamID);
        bob.SendChat(lobby, kick); // only the owner may kick
        Frames(2);
        Assert.True(Server.getInLobby());
        ann.SendChat(lobby, kick);
        Frames(3);
        // Ann's kick removes the local user and leaves Ann and Bob as the two members.
        Assert.False(Server.getInLobby());
        Assert.Equal(2, SteamMatchmaking.GetNumLobbyMembers(lobby));
        // Unity's overloaded == reports a destroyed object as null; Assert.Null would check the C#
        // reference, which is still set.
        Assert.True(annAvatar == null);
        AssertNoErrors();
    }

    [Fact]
    public void JoinRulesAndReadyCooldown()
    {
        StartOldLobby();
        P2P.sendRate = 0.5f;
        var (cara, started) = RemoteLobby("Cara");
        cara.SetLobbyData(started, "gameStarted", "t");
        Server.JoinLobby(started);
        Frames(2);
        // A lobby whose gameStarted is t refuses the join.
        Assert.False(Server.getInLobby());

        var (ann, lobby) = RemoteLobby("Ann");
        ann.SetLobbyData(lobby, "inviteOnly", "t");
        Server.JoinLobby(lobby);
        Frames(2);
        // An invite-only lobby refuses a plain join; Ann's invite then lets the local user in.
        Assert.False(Server.getInLobby());
        ann.InviteLocal(lobby);
        Frames(3);
        Assert.True(Server.getInLobby());

        Seconds(1);
        Server.ToggleReady();
        Assert.Equal("t", SteamMatchmaking.GetLobbyMemberData(lobby, Me, "ready"));
        Server.ToggleReady(); // within the one-second cooldown: ignored
        Assert.Equal("t", SteamMatchmaking.GetLobbyMemberData(lobby, Me, "ready"));

        Server.JoinLobby(lobby, true); // leave and rejoin at once: one pose stream
        Frames(3);
        // Drains the packets sent before the counted window.
        ann.ReadP2P();
        Seconds(5);
        // At a sendRate of 0.5 s, five seconds give about 10 pose packets, so a second send loop
        // left over from the first join would roughly double the count.
        Assert.InRange(ann.ReadP2P().Count(p => BitConverter.ToUInt16(p.data, 0) == 1), 9, 11);
        AssertNoErrors();
    }
}

/*
 * Checks pose networking through PlayerManager. The local pose is sent to the lobby owner at the
 * send rate, and remote poses move named avatars for desktop and VR players. Short poses are
 * dropped, a leaving player's avatar is removed, and challenge mode hides other players inside a
 * room. Pose builds packets in the layout the manager sends, and Avatar looks up a remote user's
 * wrapper by Steam ID.
 */
using System;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

public class PlayerSyncTests : LobbyTest
{
    /// <summary>A pose packet as P2PManager sends it: p2p header, type 1, floats.</summary>
    static byte[] Pose(params float[] f)
    {
        // Eight header bytes (two Int32 values of 1) are followed by four bytes per float, so
        // Pose(4, 0, 5, 10, 90) is 8 + 20 = 28 bytes.
        byte[] b = new byte[8 + f.Length * 4];
        BitConverter.GetBytes(1).CopyTo(b, 0);
        BitConverter.GetBytes(1).CopyTo(b, 4);
        Buffer.BlockCopy(f, 0, b, 8, f.Length * 4);
        return b;
    }

    static playerWrapper Avatar(SteamStandInUser u) => PlayerManager.S.GetPlayer(u.Id.m_SteamID);


    [Fact]
    public void LocalPoseIsSentEverySendRate()
    {
        StartLobby();
        var (owner, lobby) = JoinRemoteLobby();
        PlayerManager.S.GetLocalPlayer().transform.position = new Vector3(1, 2, 3);
        Seconds(1);
        // Drains the first second's packets so the count covers one steady second.
        owner.ReadP2P();

        Seconds(1); // a pose every sendRate, at most one a frame
        float[][] poses = owner.ReadP2P().Select(p => p.data)
            .Where(d => BitConverter.ToInt32(d, 0) == 1 && BitConverter.ToInt32(d, 4) == 1)
            .Select(d => { float[] f = new float[(d.Length - 8) / 4]; Buffer.BlockCopy(d, 8, f, 0, f.Length * 4); return f; })
            .ToArray();
        // That is about 30 poses a second, and the range allows for frame timing.
        Assert.InRange(poses.Length, 28, 34);
        Assert.Equal(new float[] { 1, 2, 3 }, poses.Last().Take(3));
        AssertNoErrors();
    }

    [Fact]
    public void RemoteAvatarsAreNamedAndFollowTheirPoses()
    {
        StartLobby();
        var (owner, lobby) = JoinRemoteLobby();
        SteamStandInUser bob = SteamStandIn.AddUser("Bob");
        bob.JoinLobby(lobby);
        // An isVR value of t gives Bob the VR prefab, with head and hand parts.
        bob.SetMemberData(lobby, "isVR", "t");
        Frames(3);
        playerWrapper ann = Avatar(owner), vr = Avatar(bob);
        Assert.False(ann.getIsVR());
        Assert.True(vr.getIsVR());
        Assert.Equal("Ann", ann.GetComponentInChildren<playerName>().GetComponent<TextMesh>().text);
        Assert.Equal("Bob", vr.GetComponentInChildren<playerName>().GetComponent<TextMesh>().text);

        // Desktop pose: position, then camera pitch 10 and body yaw 90.
        owner.SendP2P(Me, Pose(4, 0, 5, 10, 90));
        // Read in threes as the asserts check it: head position (1, 2, 3), head angles (0, 45, 0),
        // left hand position (-1, 1, 0), a zero triple, right hand position (2, 1, 0) and a zero
        // triple, 18 floats in all.
        bob.SendP2P(Me, Pose(1, 2, 3, 0, 45, 0, -1, 1, 0, 0, 0, 0, 2, 1, 0, 0, 0, 0));
        Frames(3);
        Near(new Vector3(4, 0, 5), ann.transform.position);
        Assert.Equal(90, ann.transform.rotation.eulerAngles.y, 2);
        Assert.Equal(10, ann.GetComponentInChildren<Camera>().transform.localRotation.eulerAngles.x, 2);
        Near(new Vector3(1, 2, 3), vr.GetComponentInChildren<headFinder>().transform.position);
        Assert.Equal(45, vr.GetComponentInChildren<headFinder>().transform.rotation.eulerAngles.y, 2);
        Near(new Vector3(-1, 1, 0), vr.GetComponentsInChildren<handFinder>().Single(h => h.isLeft).transform.position);
        Near(new Vector3(2, 1, 0), vr.GetComponentsInChildren<handFinder>().Single(h => !h.isLeft).transform.position);

        owner.SendP2P(Me, Pose(9, 9)); // short pose: ignored
        Frames(2);
        Near(new Vector3(4, 0, 5), ann.transform.position);
        AssertNoErrors();
    }

    [Fact]
    public void LeavingPlayersAvatarIsRemoved()
    {
        StartLobby();
        var (owner, lobby) = JoinRemoteLobby();
        SteamStandInUser bob = SteamStandIn.AddUser("Bob");
        bob.JoinLobby(lobby);
        Frames(3);
        GameObject body = Avatar(bob).gameObject;

        bob.LeaveLobby(lobby);
        Frames(3);
        // Unity's == treats the destroyed avatar as null.
        Assert.True(body == null);
        Assert.DoesNotContain(bob.Id.m_SteamID, PlayerManager.S.GetPlayers());
        Assert.NotNull(Avatar(owner));
        AssertNoErrors();
    }

    [Fact]
    public void ChallengeModeHidesOthersInRooms()
    {
        StartLobby();
        // A MeshRenderer on the desktop prefab gives each spawned avatar a Renderer whose enabled
        // flag can be checked.
        LobbyScene.NoVRPrefab.AddComponent<MeshRenderer>();
        var (owner, lobby) = JoinRemoteLobby();
        owner.SetLobbyData(lobby, "challengeMode", "t");
        Frames(2);
        Assert.True(Avatar(owner).GetComponent<Renderer>().enabled); // seen in the lobby

        // Owning DLC 1001 lets the start move the member into scene 2.
        SteamStandIn.MarkDlcOwned(new AppId_t(1001));
        owner.SetLobbyData(lobby, "gameStarted", "t");
        Frames(3);
        Assert.Equal(2, Scene);
        // Inside the room the remote avatar is hidden while the local one stays visible.
        Assert.False(Avatar(owner).GetComponent<Renderer>().enabled);
        Assert.True(PlayerManager.S.GetLocalPlayer().GetComponent<Renderer>().enabled);
        AssertNoErrors();
    }
}

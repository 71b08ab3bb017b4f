/*
 * Checks that networked room objects send their local changes to the other player and apply, or
 * refuse, changes arriving from it. RoomTest opens a lobby with a remote user, adds the room
 * builder to the loading of scene 2, and starts the room. Every packet is framed as a four-byte
 * netID followed by a payload. Sent gathers what the remote user has received and filters it by
 * that prefix. NetworkObjectTests builds one room with a keypad, a switch, a door, a key lock and
 * two grabbables on netIDs 21 to 26, and plays messages in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using VRTK;
using Xunit;

/// <summary>The local user owns a lobby a remote user has joined and starts room 2, whose objects build makes.</summary>
public abstract class RoomTest : GameTest
{
    protected SteamStandInUser Remote;
    protected CSteamID Lobby;
    /// <summary>
    /// Keeps every payload read so far, so later Sent calls still see packets gathered by earlier
    /// ones; counts such as Sent(25).Count cover the whole test.
    /// </summary>
    readonly List<byte[]> outbox = new List<byte[]>();

    protected void OpenLobby()
    {
        StartLobby();
        Lobby = CreateOwnLobby();
        Remote = SteamStandIn.AddUser("Remote");
        Remote.JoinLobby(Lobby);
        Frames(3);
        Remote.ReadP2P();
    }

    /// <summary>Scene 2 (room 1) holds what build makes, as the scene file would.</summary>
    static void RoomScene(Action build)
    {
        Action<int> lobbyScene = EngineHost.SceneBuilder;
        // Wraps the current builder, so the lobby scene still builds for every index and build
        // runs in addition only for index 2.
        EngineHost.SceneBuilder = i => { lobbyScene(i); if (i == 2) build(); };
    }

    protected void EnterRoom(Action build, Action inLobby = null)
    {
        OpenLobby();
        RoomScene(build);
        inLobby?.Invoke();
        // Chooses room 0, marks app 1001 as owned and readies the local user; three frames then
        // let the room scene load.
        RoomSelector.S.SetRoomAndSend(0);
        SteamStandIn.MarkDlcOwned(new AppId_t(1001));
        Net.ToggleReady();
        Frames(3);
        Remote.ReadP2P();
    }

    /// <summary>The local user joins a remote user's lobby and follows its owner into room 2.</summary>
    protected void JoinRemoteRoom(Action build)
    {
        StartLobby();
        (Remote, Lobby) = RemoteLobby("Host");
        RoomScene(build);
        Net.JoinLobby(Lobby.m_SteamID);
        Frames(3);
        SteamStandIn.MarkDlcOwned(new AppId_t(1001));
        // The remote owner marks the game as started in its lobby data, and the joined local user
        // follows it into the room.
        Remote.SetLobbyData(Lobby, "gameStarted", "t");
        Frames(3);
        Remote.ReadP2P();
    }

    /// <summary>The default room: a GameManager (time and hints on netID 10) with keypads in hint order.</summary>
    protected static GameManager Game(float minutes, params Lock4Digit[] locks) => Spawn<GameManager>("GameManager", g =>
    {
        g.roomConfig.TotalRoomTime = minutes;
        g.roomConfig.locksInHintOrder = locks.Select(l => l.gameObject).ToArray();
        g.GetComponent<networkTimeAndHelp>().netID = 10;
    });

    protected static Lock4Digit Keypad(int netId, int code, params string[] hints) => Spawn<Lock4Digit>("Keypad" + netId, l =>
    {
        l.unlockComb = code;
        l.hints = hints;
        l.GetComponent<networkLock>().netID = netId;
    });

    /// <summary>
    /// Adds each digit, then tries the combination, so a wrong code reports a failure and a right
    /// one opens the keypad.
    /// </summary>
    protected static void Enter(Lock4Digit l, params int[] digits)
    {
        foreach (int d in digits) l.AddDigit(d);
        l.tryUnlock();
    }

    /// <summary>A packet from the remote player in the game's wire format: target netID, then the payload.</summary>
    protected void FromRemote(int netId, byte[] payload)
    {
        // netId takes the first four bytes, in BitConverter's byte order, and the payload is
        // appended after them.
        Remote.SendP2P(SteamStandIn.LocalUser.Id, BitConverter.GetBytes(netId).Concat(payload).ToArray());
        Frames(2);
    }

    /// <summary>Payloads the local user has sent the remote player for netId.</summary>
    protected List<byte[]> Sent(int netId)
    {
        outbox.AddRange(Remote.ReadP2P().Select(p => p.data));
        // Keeps only packets whose first four bytes read as netId and strips those four bytes.
        return outbox.Where(d => BitConverter.ToInt32(d, 0) == netId).Select(d => d.Skip(4).ToArray()).ToList();
    }

    /// <summary>
    /// Ints(1, 2) gives eight bytes, each int in BitConverter's byte order.
    /// </summary>
    protected static byte[] Ints(params int[] v) => v.SelectMany(BitConverter.GetBytes).ToArray();

    /// <summary>A VR controller that can touch, use and grab.</summary>
    protected static GameObject Controller()
    {
        GameObject c = new GameObject("Controller", typeof(VRTK_InteractTouch), typeof(VRTK_InteractUse), typeof(VRTK_InteractGrab));
        new GameObject("Hand", typeof(handFinder)).transform.SetParent(c.transform);
        return c;
    }

    /// <summary>
    /// Forces a touch first so that the grab has a target.
    /// </summary>
    protected static void Grab(GameObject controller, Component target)
    {
        controller.GetComponent<VRTK_InteractTouch>().ForceTouch(target.gameObject);
        controller.GetComponent<VRTK_InteractGrab>().AttemptGrab();
    }

    /// <summary>
    /// Forces a touch first so that the use has a target.
    /// </summary>
    protected static void Use(GameObject controller, Component target)
    {
        controller.GetComponent<VRTK_InteractTouch>().ForceTouch(target.gameObject);
        controller.GetComponent<VRTK_InteractUse>().AttemptUse();
    }
}

public class NetworkObjectTests : RoomTest
{
    Lock4Digit keypad;
    interactableSwitch sw;
    teleportingDoor door;
    LockKey keyLock;
    interactableObjectNetwork item, bat;
    GameObject key, slot;

    void Room() => EnterRoom(() =>
    {
        keypad = Keypad(21, 1234);
        sw = Spawn<interactableSwitch>("Switch", s => { s.isUsable = true; s.GetComponent<networkSwitch>().netID = 22; });
        door = Spawn<teleportingDoor>("Door", d =>
        {
            d.isUsable = true;
            d.target = new GameObject("Target").transform;
            d.gameObject.AddComponent<networkTeleportingDoor>().netID = 23;
        });
        key = new GameObject("Key", typeof(Rigidbody), typeof(VRTK_InteractableObject));
        slot = new GameObject("Slot");
        keyLock = Spawn<LockKey>("KeyLock", k =>
        {
            k.myRules = new[] { new LockKey.KeyRule { Key = key, OtherObj = slot } };
            k.GetComponent<networkKeyLock>().netID = 24;
        });
        item = Spawn<interactableObjectNetwork>("Item", i => { i.isGrabbable = true; i.GetComponent<networkGrabbable>().netID = 25; });
        bat = Spawn<interactableObjectNetwork>("Bat", i => { i.isGrabbable = true; i.GetComponent<networkGrabbable>().netID = 26; i.gameObject.AddComponent<BoxCollider>(); });
    });

    // Grab message: 0/1 left/right grab, 2/3 release, then position, rotation, velocity, angular velocity.
    static byte[] Hold(short what, Vector3 at) =>
        BitConverter.GetBytes(what).Concat(new[] { at.x, at.y, at.z, 0, 0, 0, 0, 0, 0, 0, 0, 0f }.SelectMany(BitConverter.GetBytes)).ToArray();

    [Fact]
    public void RoomObjectsSendLocalChangesAndReplayRemoteOnes()
    {
        Room();
        int doorPushes = 0;
        door.events.OnNetworkPush.AddListener(() => doorPushes++);
        GameObject hand = Controller();

        // Each local action sends one message: the four digits entered, the switch's byte 0, one
        // door message, and for the item a right grab (1) followed by a right release (3).
        Enter(keypad, 1, 2, 3, 9);
        Use(hand, sw);
        Use(hand, door);
        Grab(hand, item);
        hand.GetComponent<VRTK_InteractGrab>().ForceRelease();
        Assert.Equal(Ints(1, 2, 3, 9), Assert.Single(Sent(21)));
        Assert.Equal(new byte[] { 0 }, Assert.Single(Sent(22)));
        Assert.Single(Sent(23));
        Assert.Equal(new short[] { 1, 3 }, Sent(25).Select(m => BitConverter.ToInt16(m, 0)));

        // Remote messages are applied: code 1234 opens the keypad, 1 turns the switch on, the door
        // fires its network push once, and index 0 seats the first rule's key in its slot.
        FromRemote(21, Ints(1, 2, 3, 4));
        FromRemote(22, new byte[] { 1 });
        FromRemote(23, new byte[] { 0 });
        FromRemote(24, Ints(0));
        Assert.True(keypad.done());
        Assert.True(sw.state);
        Assert.Equal(1, doorPushes);
        Assert.Equal(slot.transform, key.transform.parent);
        Assert.True(keyLock.done());

        // A remote right grab parents the item under that player's wrapper; the release carrying
        // (1,2,3) detaches the item and places it there.
        playerWrapper other = PlayerManager.S.GetPlayer(Remote.Id.m_SteamID);
        FromRemote(25, Hold(1, Vector3.zero));
        Assert.Equal(other, item.GetComponentInParent<playerWrapper>());
        Assert.True(item.networkGrabbed);
        FromRemote(25, Hold(3, new Vector3(1, 2, 3)));
        Assert.Null(item.transform.parent);
        Assert.Equal(new Vector3(1, 2, 3), item.transform.position);
        Assert.False(item.networkGrabbed);

        // Knocked by the bat: its place is sent only while the local player holds the bat.
        item.SendMessage("OnCollisionEnter", new Collision(bat.GetComponent<BoxCollider>()));
        // Without the bat in a local hand, the knock adds nothing to the two item messages already
        // sent.
        Assert.Equal(2, Sent(25).Count);
        Grab(hand, bat);
        item.SendMessage("OnCollisionEnter", new Collision(bat.GetComponent<BoxCollider>()));
        // Holding the bat makes the knock send a message with code 4.
        Assert.Equal((short)4, BitConverter.ToInt16(Sent(25).Last(), 0));
        AssertNoErrors();
    }

    [Fact]
    public void RemoteChangesOutsideTheRulesAreRefused()
    {
        Room();
        int keypadFails = 0, keyFails = 0;
        keypad.events.OnFail.AddListener(() => keypadFails++);
        keyLock.events.OnFail.AddListener(() => keyFails++);

        // A wrong code from the remote fires the keypad's failure once and leaves it closed.
        FromRemote(21, Ints(4, 3, 2, 1));
        Assert.Equal(1, keypadFails);
        Assert.False(keypad.done());

        // An empty payload and an index past the single rule are dropped without a failure, while
        // -1 counts as one failed key.
        FromRemote(24, new byte[0]);
        FromRemote(24, Ints(5));
        Assert.Equal(0, keyFails);
        FromRemote(24, Ints(-1));
        Assert.Equal(1, keyFails);
        Assert.False(keyLock.done());

        // A two-byte grab message lacks the floats and leaves the item ungrabbed.
        FromRemote(25, new byte[] { 1, 0 });
        Assert.False(item.networkGrabbed);
        AssertNoErrors();
    }

    [Fact]
    public void RemoteGrabTakesTheItemOutOfTheLocalHand()
    {
        Room();
        GameObject hand = Controller();
        Grab(hand, item);
        // When the remote grabs an item held locally, the local hand lets go and a release with
        // code 3 is sent.
        FromRemote(25, Hold(1, Vector3.zero));
        Assert.Null(hand.GetComponent<VRTK_InteractGrab>().GetGrabbedObject());
        Assert.Equal((short)3, BitConverter.ToInt16(Sent(25).Last(), 0));
        AssertNoErrors();
    }
}

/*
 * Tests key locks. A LockKey holds rules that pair a key object with an action: move it into a
 * slot, activate or deactivate another object, or leave it where it is. A key entering the lock's
 * trigger, or a key used on it from a desktop hand, applies the matching rule, fires OnPush and
 * marks the lock done. RoomPieceTest, declared first, gives the shared setup: a room loaded from
 * the lobby with its desktop player, box-collided scene objects and a VR rig whose right hand can
 * touch, use and grab. Fake keys fill a slot and fire OnFakeKey without opening the lock.
 */
using UnityEngine;
using VRTK;
using Xunit;

/// <summary>Room pieces: a room loaded from the lobby with its local desktop player, or a VR rig.</summary>
public abstract class RoomPieceTest : GameTest
{
    /// <summary>Scene 0, then room 2 loaded the game's way: PlayerManager spawns the player at (0, 0.7, 0) facing +z.</summary>
    protected static FirstPersonController EnterRoom(System.Action inLobby = null)
    {
        StartLobby();
        // The lobby callback runs after the lobby's first frames, and three more frames pass so a
        // created or joined lobby takes effect before scene 2 loads.
        inLobby?.Invoke();
        Frames(3);
        Net.LoadScene(2);
        // Two frames after the load the spawned player exists and can be found.
        Frames(2);
        return Object.FindObjectOfType<FirstPersonController>();
    }

    /// <summary>A scene object with a unit box collider at pos.</summary>
    protected static T Put<T>(string name, Vector3 pos, System.Action<T> setup = null) where T : Component =>
        Spawn<T>(name, c => { c.transform.position = pos; c.gameObject.AddComponent<BoxCollider>(); setup?.Invoke(c); });

    /// <summary>A VR rig (teleport root, headset camera) with a right controller that touches, uses and grabs.</summary>
    protected static VRTK_InteractTouch VrHand(Vector3 head = default)
    {
        GameObject rig = new GameObject("VRRig");
        // The teleporter sits on the rig root, so a door moves the whole rig, head and hand
        // together.
        rig.AddComponent<VRTK_BasicTeleport>();
        // The MainCamera tag lets Camera.main find the head; its local position is the head
        // offset.
        GameObject cam = new GameObject("Head") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        cam.transform.SetParent(rig.transform, false);
        cam.transform.localPosition = head;
        GameObject hand = new GameObject("RightHand");
        hand.transform.SetParent(rig.transform, false);
        hand.AddComponent<handFinder>();
        // Use and grab sit on the same object as touch, so tests reach them through GetComponent
        // on the returned hand.
        hand.AddComponent<VRTK_InteractUse>();
        hand.AddComponent<VRTK_InteractGrab>();
        return hand.AddComponent<VRTK_InteractTouch>();
    }

    protected static void Use(VRTK_InteractTouch hand, Component target)
    {
        // The target is touched first so the use applies to it.
        hand.ForceTouch(target.gameObject);
        hand.GetComponent<VRTK_InteractUse>().AttemptUse();
        hand.GetComponent<VRTK_InteractUse>().AttemptStopUse();
    }
}

public class KeyLockTests : RoomPieceTest
{
    static interactableObjectNetwork Key(string name, Vector3 pos, int netID = 0) =>
        Put<interactableObjectNetwork>(name, pos, k => { k.isGrabbable = true; k.GetComponent<networkGrabbable>().netID = netID; });

    static LockKey Lock(string name, Vector3 pos, params LockKey.KeyRule[] rules) =>
        Put<LockKey>(name, pos, l => { l.isUsable = true; l.myRules = rules; l.GetComponent<networkKeyLock>().netID = 11; });

    static LockKey.KeyRule Rule(Component key, LockKey.KeyType type, GameObject other = null, bool fake = false) =>
        new LockKey.KeyRule { Key = key.gameObject, myType = type, OtherObj = other, fake = fake };

    [Fact]
    public void DesktopPlayerUsesHeldKeyOnLockAndItSnapsIntoTheKeyhole()
    {
        FirstPersonController player = EnterRoom();
        var key = Key("Key", new Vector3(0, 0.7f, 1), 10);
        var hole = new GameObject("Keyhole");
        // The key is one unit ahead of the spawn point at eye height, and the lock is behind it at
        // z = 1.8.
        var lk = Lock("Lock", new Vector3(0, 0.7f, 1.8f), Rule(key, LockKey.KeyType.MoveTo, hole));
        int opened = 0;
        lk.events.OnPush.AddListener(() => opened++);
        Frames(1);

        Click();
        Assert.Equal(player.GetComponentInChildren<handFinder>().transform, key.transform.parent);
        // Touch alone does not open for a desktop player (NoVRCollision off).
        lk.SendMessage("OnTriggerEnter", key.GetComponent<Collider>());
        Assert.Equal(0, opened);

        // Pressing E while holding the key uses it on the lock behind it: the key moves into the
        // keyhole, turns kinematic, and the lock opens once.
        Press(KeyCode.E);
        Assert.Equal(hole.transform, key.transform.parent);
        Assert.True(key.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(1, opened);
        Assert.True(lk.done());
        Click(); // the hand is empty: the key stays in the lock
        Assert.Equal(hole.transform, key.transform.parent);
        AssertNoErrors();
    }

    [Fact]
    public void VrKeyTouchingLockIsDroppedAndSnapsInTheNextFrame()
    {
        VRTK_InteractTouch hand = VrHand();
        var key = Key("Key", Vector3.zero);
        var hole = new GameObject("Keyhole");
        var lk = Lock("Lock", new Vector3(0, 0, 1), Rule(key, LockKey.KeyType.MoveTo, hole));
        int opened = 0;
        lk.events.OnPush.AddListener(() => opened++);
        Frames(1);
        hand.ForceTouch(key.gameObject);
        hand.GetComponent<VRTK_InteractGrab>().AttemptGrab();
        Assert.Equal(hand.transform, key.transform.parent);

        // In VR, a held key touching the lock is taken out of the hand first; the rule is applied
        // one frame later.
        lk.SendMessage("OnTriggerEnter", key.GetComponent<Collider>());
        Assert.Null(hand.GetComponent<VRTK_InteractGrab>().GetGrabbedObject());
        Assert.Equal(0, opened);
        Frames(1);
        Assert.Equal(hole.transform, key.transform.parent);
        Assert.Equal(1, opened);
        Assert.True(lk.done());
        AssertNoErrors();
    }

    [Fact]
    public void RulesActivateDeactivateOrKeepAndWrongItemsFail()
    {
        VRTK_InteractTouch hand = VrHand();
        var a = Key("KeyA", Vector3.zero);
        var b = Key("KeyB", Vector3.zero);
        var c = Key("KeyC", Vector3.zero);
        var hidden = new GameObject("Hidden");
        hidden.SetActive(false);
        var shown = new GameObject("Shown");
        LockKey.KeyRule ra = Rule(a, LockKey.KeyType.Activate, hidden);
        // destroyKey makes key A inactive once its rule is applied.
        ra.destroyKey = true;
        var activate = Lock("Activate", Vector3.zero, ra, Rule(b, LockKey.KeyType.Deactivate, shown));
        var deactivate = Lock("Deactivate", Vector3.zero, Rule(b, LockKey.KeyType.Deactivate, shown));
        var stay = Lock("Stay", Vector3.zero, Rule(c, LockKey.KeyType.StayOn));
        int fails = 0, pushes = 0;
        activate.events.OnFail.AddListener(() => fails++);
        foreach (var l in new[] { activate, deactivate, stay }) l.events.OnPush.AddListener(() => pushes++);
        Frames(1);

        // Using the lock with a hand holding no key fails.
        Use(hand, activate);
        Assert.Equal(1, fails);
        // Key A activates the hidden object and is itself deactivated.
        activate.SendMessage("OnTriggerEnter", a.GetComponent<Collider>());
        Assert.True(hidden.activeSelf);
        Assert.False(a.gameObject.activeSelf);
        // A used lock takes no second key.
        activate.SendMessage("OnTriggerEnter", b.GetComponent<Collider>());
        // Key B matches a Deactivate rule on this lock too, yet shown stays active because the
        // lock is already done.
        Assert.True(shown.activeSelf);
        // The same key on its own lock deactivates shown.
        deactivate.SendMessage("OnTriggerEnter", b.GetComponent<Collider>());
        Assert.False(shown.activeSelf);
        // StayOn leaves key C active.
        stay.SendMessage("OnTriggerEnter", c.GetComponent<Collider>());
        Assert.True(c.gameObject.activeSelf);
        // Each lock opened once, for three pushes; the empty-hand use and the refused second key
        // add none.
        Assert.Equal(3, pushes);
        Assert.True(activate.done() && deactivate.done() && stay.done());
        AssertNoErrors();
    }

    [Fact]
    public void FakeKeyFillsTheSlotUntilPulledOutForTheRealOne()
    {
        VrHand();
        var fake = Key("Fake", Vector3.zero);
        var real = Key("Real", Vector3.zero);
        var slot = new GameObject("Slot");
        var lk = Lock("Lock", Vector3.zero, Rule(fake, LockKey.KeyType.MoveTo, slot, true), Rule(real, LockKey.KeyType.MoveTo, slot));
        lk.hasFakes = true;
        int fakes = 0, pushes = 0;
        lk.events.OnFakeKey.AddListener(() => fakes++);
        lk.events.OnPush.AddListener(() => pushes++);
        Frames(1);

        // The fake key snaps into the slot a frame later, firing OnFakeKey while the lock stays
        // closed.
        lk.SendMessage("OnTriggerEnter", fake.GetComponent<Collider>());
        Frames(1);
        Assert.Equal(slot.transform, fake.transform.parent);
        Assert.Equal(1, fakes);
        Assert.False(lk.done());
        // While the fake holds the slot, the real key is not taken in.
        lk.SendMessage("OnTriggerEnter", real.GetComponent<Collider>());
        Frames(1);
        Assert.Null(real.transform.parent);

        // Unparenting the fake frees the slot, so the real key now snaps in and opens the lock.
        fake.transform.parent = null;
        lk.SendMessage("OnTriggerEnter", real.GetComponent<Collider>());
        Frames(1);
        Assert.Equal(slot.transform, real.transform.parent);
        Assert.Equal(1, pushes);
        Assert.True(lk.done());

        // A rule without a slot: the next key takes its place, by touch or replayed from the network.
        var other = Key("Other", Vector3.zero);
        var bare = Lock("Bare", Vector3.zero, Rule(fake, LockKey.KeyType.Activate, null, true), Rule(other, LockKey.KeyType.Activate));
        bare.hasFakes = true;
        bare.events.OnFakeKey.AddListener(() => fakes++);
        Frames(1);
        bare.SendMessage("OnTriggerEnter", fake.GetComponent<Collider>());
        bare.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());
        Assert.True(bare.done());
        // networkUnlock(0) fires OnFakeKey again on a done lock: one fake from the first lock, one
        // by touch and one from this replay make three.
        bare.networkUnlock(0);
        Assert.Equal(3, fakes);
        AssertNoErrors();
    }
}

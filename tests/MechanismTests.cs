/*
 * Drives puzzle components (keypads, switches, clocks, an exchange machine and a scale) through
 * their public methods and trigger messages. A shared string log records which UnityEvents fire,
 * and each test compares the log's order with an expected sequence. Each test spawns its pieces
 * with setup callbacks and runs one frame before any interaction. It then calls methods in a fixed
 * sequence, because the recorded order is part of what is checked, and ends by asserting that no
 * errors were logged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using VRTK;
using Xunit;

public class MechanismTests : RoomPieceTest
{
    /// <summary>
    /// Sets unlockComb to 0 on each keypad that these tests later open with ForceZeroUnlock instead
    /// of entering digits.
    /// </summary>
    static Lock4Digit ZeroLock(string name) => Spawn<Lock4Digit>(name, l => l.unlockComb = 0);

    /// <summary>
    /// Appends a fixed tag to the shared log whenever the event fires, so events from several
    /// components can be asserted as one ordered sequence.
    /// </summary>
    static void Log(UnityEvent e, List<string> log, string what) => e.AddListener(() => log.Add(what));

    /// <summary>
    /// The lever is locked behind the keypad, and its toEnable target starts disabled, so both
    /// refusals and the later toggling show up in the log.
    /// </summary>
    [Fact]
    public void LockedSwitchRefusesUntilItsLockIsSolvedThenToggles()
    {
        VRTK_InteractTouch hand = VrHand();
        Lock4Digit keypad = ZeroLock("Keypad");
        // Starts disabled, so the first Use on it must add nothing to the log; only the lever's
        // toEnable link turns it on.
        var next = Put<interactableSwitch>("NextSwitch", Vector3.zero, s => { s.isUsable = true; s.enabled = false; });
        var lever = Put<interactableSwitch>("Lever", Vector3.zero, s =>
        {
            s.isUsable = true;
            s.hasLock = true;
            s.myLocks = new[] { keypad.gameObject };
            s.toEnable = next;
            // Gives the lever a child renderer; the Outline checked below is looked up among the
            // lever's children.
            new GameObject("Handle").AddComponent<MeshRenderer>().transform.SetParent(s.transform);
        });
        var log = new List<string>();
        Log(lever.events.OnLocked, log, "locked");
        Log(lever.events.OnTrueState, log, "on");
        Log(lever.events.OnFalsestate, log, "off");
        Log(lever.events.OnPush, log, "push");
        Log(next.events.OnPush, log, "next");
        // One frame runs before any interaction, so the components have done their start-up before
        // the first Use.
        Frames(1);

        Use(hand, next); // disabled: not usable yet
        Use(hand, lever);
        // Touching a locked lever still highlights it; the refusal appears only as the OnLocked
        // entry in the log.
        Assert.True(lever.GetComponentInChildren<cakeslice.Outline>().IsHighlighted);
        keypad.ForceZeroUnlock();
        Use(hand, lever);
        Use(hand, lever);
        Assert.True(next.enabled);
        Use(hand, next);
        // First use logs only locked; after the unlock the next two uses log on then push and off
        // then push, each state event before its push; the early use of the disabled switch adds
        // nothing, so next appears once at the end.
        Assert.Equal(new[] { "locked", "on", "push", "off", "push", "next" }, log);
        Assert.True(lever.state);
        // Stopping the touch must clear the highlight that touching turned on.
        hand.ForceStopTouching();
        Assert.False(lever.GetComponentInChildren<cakeslice.Outline>().IsHighlighted);
        AssertNoErrors();
    }

    /// <summary>
    /// The combination clock opens its lock only when CheckUnlock finds every dial state equal to
    /// code. The doll clock checks one code digit per lever pull.
    /// </summary>
    [Fact]
    public void ClockDialsAndDollClockOpenTheirLocks()
    {
        Lock4Digit clockLock = ZeroLock("ClockLock"), dollLock = ZeroLock("DollLock");
        var dials = new[] { new GameObject("Dial0"), new GameObject("Dial1") };
        var clock = Spawn<ClockCombinationLock>("Clock", c =>
        {
            c.code = new[] { 1, 3 };
            c.stateLimits = new[] { 4, 4 };
            c.degrees = new[] { 90f, 90f };
            c.toRotate = dials;
            c.myLock = clockLock;
        });
        Transform hands = new GameObject("Hands").transform;
        var doll = Spawn<clockDollRoom>("DollClock", d => { d.code = new[] { 2, 5 }; d.myLock = dollLock; d.toRotate = new[] { hands }; });
        var log = new List<string>();
        Log(doll.myEvents.OnWrongState, log, "wrong");
        Log(doll.myEvents.OnCorrectState, log, "right");
        Log(doll.myEvents.OnDone, log, "done");
        Frames(1);

        clock.IncreaseState(0);
        clock.CheckUnlock();
        Assert.False(clockLock.done());
        // Seven steps on a dial with limit 4 give 7 mod 4 = 3, which matches code[1] = 3 while
        // dial 0 holds 1. Dial 1 then sits at 3 × 90 = 270 degrees.
        for (int i = 0; i < 7; i++) clock.IncreaseState(1); // wraps at 4: state 3
        clock.CheckUnlock();
        Assert.True(clockLock.done());
        Assert.Equal(270f, dials[1].transform.eulerAngles.z, 1);

        // Rotations add up between pulls. After 1 turn, state 1 is compared with code[0] = 2 and
        // is wrong; after 1 more it is 2 and right; after 3 more it is 5, which is the last digit,
        // so done fires as well.
        foreach (int turns in new[] { 1, 1, 3 })
        {
            for (int i = 0; i < turns; i++) doll.AddRotation();
            doll.PullLever(); // states 1 (wrong), 2, 5
        }
        // A pull after the code is complete must add nothing to the log.
        doll.PullLever(); // solved: ignored
        Assert.Equal(new[] { "wrong", "right", "right", "done" }, log);
        Assert.True(dollLock.done());
        // Five rotations of 30 degrees give 150 degrees; the range leaves room for frame timing at
        // the end of the turn.
        Seconds(3f); // five 30-degree steps of 0.5 s each
        Assert.InRange(hands.eulerAngles.z, 149f, 151.5f);
        AssertNoErrors();
    }

    [Fact]
    public void SwitchPuzzlesReportRightAndWrongPositions()
    {
        var dial = Spawn<MultipleStateSwitchLock>("Dial", s => { s.numberOfStates = 3; s.correctState = 2; });
        var row = Spawn<MultipleSwitchEvent>("Row", m => { m.switches = new bool[2]; m.combination = new[] { true, false }; });
        Material plain = new Material(Shader.Find("Standard")), lit = new Material(Shader.Find("Standard"));
        var looks = new Renderer[3];
        var one = Spawn<OneOfManySwitchEvent>("OneOfMany", o =>
        {
            for (int i = 0; i < 3; i++) looks[i] = new GameObject("Button" + i).AddComponent<MeshRenderer>();
            o.correctIndex = 1;
            o.lockOnCorrect = true;
            o.originalMaterial = plain;
            o.switchRenderers = looks;
        });
        var log = new List<string>();
        Log(dial.events.OnCorrect, log, "dial+");
        Log(dial.events.OnFalse, log, "dial-");
        Log(row.events.OnPush, log, "row+");
        Log(row.events.OnFail, log, "row-");
        Log(one.events.OnPush, log, "one+");
        Log(one.events.OnFail, log, "one-");
        Frames(1);

        // Decreasing from 0 on a three-state dial cycles to 2, the correct state, so dial+ fires.
        // Increasing by 2 from there gives (2 + 2) mod 3 = 1, so dial- fires.
        dial.decreaseState();  // 0 -> 2 (cycles)
        dial.increaseState(2); // 2 -> 1
        dial.setState(5);      // out of range: ignored
        // The row reports failure only when it leaves the right combination. [false,true] and
        // [false,false] log nothing, [true,false] matches and logs row+, and [true,true] then logs
        // row-.
        row.SetTrue(1);        // wrong, never right before: no fail
        row.SetFalse(1);
        row.SetTrue(0);
        row.SetTrue(1);        // breaks the right combination
        // Each button is set to lit by hand before it is pressed, to see what the component
        // resets. The wrong button 0 goes back to plain, while the right button 1 keeps lit.
        looks[0].sharedMaterial = lit;
        one.SetTrue(0);
        one.SetTrue(0);        // pressing the same one again: nothing
        looks[1].sharedMaterial = lit;
        one.SetTrue(1);
        // With lockOnCorrect set, no press after the correct index is reported.
        one.SetTrue(2);        // locked once right: nothing
        Assert.Equal(new[] { "dial+", "dial-", "row+", "row-", "one-", "one+" }, log);
        Assert.Same(plain, looks[0].sharedMaterial);
        Assert.Same(lit, looks[1].sharedMaterial);
        AssertNoErrors();
    }

    [Fact]
    public void OrderedButtonsAndAllLocksEvents()
    {
        var ordered = Spawn<OrderedLockEvent>("Buttons", o => o.size = 3);
        Lock4Digit a = ZeroLock("LockA"), b = ZeroLock("LockB");
        var all = Spawn<MultipleLockEvent>("AllLocks", m => { m.myLocks = new[] { a.gameObject, b.gameObject }; m.waitTime = 1f; });
        // Each keypad calls CheckUnlocked after its own push, so the all-locks check runs whenever
        // either keypad opens.
        a.events.LateOnPush.AddPersistentListener(all.CheckUnlocked);
        b.events.LateOnPush.AddPersistentListener(all.CheckUnlocked);
        var log = new List<string>();
        Log(ordered.events.OnPush, log, "ordered+");
        Log(ordered.events.OnFail, log, "ordered-");
        Log(all.events.OnPush, log, "all");
        Frames(1);

        // Pressing 0, 2, 1 on a three-button ordered set is wrong, yet nothing is logged in the
        // same frame; ordered- appears only after the two frames that follow.
        foreach (int i in new[] { 0, 2, 1 }) ordered.switchPressed(i);
        Assert.Empty(log);
        Frames(2); // the fail sound waits past the end of the frame
        // Two clean runs of 0, 1, 2 each log ordered+, so the sequence starts over after a
        // success.
        foreach (int i in new[] { 0, 1, 2, 0, 1, 2 }) ordered.switchPressed(i);
        a.ForceZeroUnlock();
        Seconds(2f);
        Assert.Equal(new[] { "ordered-", "ordered+", "ordered+" }, log);
        // With both keypads open, the all event waits waitTime of 1 s. The extra direct call must
        // not queue a second run: nothing has fired at 0.9 s, and by 2.9 s exactly one all has.
        b.ForceZeroUnlock();
        all.CheckUnlocked(); // starts no second run
        Seconds(0.9f);
        Assert.Equal(3, log.Count);
        Seconds(2f);
        Assert.Equal(new[] { "ordered-", "ordered+", "ordered+", "all" }, log);
        AssertNoErrors();
    }

    [Fact]
    public void ExchangeAndScaleCountWhatEntersTheirTriggers()
    {
        var coin = Put<interactableObjectNetwork>("Coin", Vector3.zero);
        var prize = new GameObject("Prize");
        prize.SetActive(false);
        int given = 0;
        var rule = new ItemExchange.ExchangeRule { LookingFor = coin.gameObject, Giving = prize, OnGive = new UnityEvent() };
        rule.OnGive.AddListener(() => given++);
        var machine = Spawn<ItemExchange>("Machine", m => m.rules = new[] { rule });
        TextMesh readout = new GameObject("Readout").AddComponent<TextMesh>();
        var scale = Spawn<ScaleController>("Scale", s => s.display = readout);
        Frames(1);
        Collider coinCol = coin.GetComponent<Collider>();

        // A coin that entered and then left is no longer counted, so Trigger gives nothing. After
        // it re-enters, one Trigger activates the prize, hides the coin and fires OnGive once, and
        // the second Trigger finds no coin.
        machine.SendMessage("OnTriggerEnter", coinCol);
        machine.SendMessage("OnTriggerExit", coinCol);
        machine.Trigger();
        Assert.False(prize.activeSelf);
        machine.SendMessage("OnTriggerEnter", coinCol);
        machine.Trigger();
        machine.Trigger();
        Assert.True(prize.activeSelf);
        Assert.False(coin.gameObject.activeSelf);
        Assert.Equal(1, given);

        // Mass is counted once per Rigidbody: the repeated enter and the second collider on the
        // weight add nothing, and the dust has no Rigidbody. The can adds the default mass of 1,
        // so 1.5 + 1 = 2.5 kg; after both weight colliders exit, 1 kg is left.
        Collider weightCol = Put<Rigidbody>("Weight", Vector3.zero, r => r.mass = 1.5f).GetComponent<Collider>();
        scale.SendMessage("OnTriggerEnter", weightCol);
        scale.SendMessage("OnTriggerEnter", weightCol);
        Collider handle = new GameObject("Handle").AddComponent<BoxCollider>();
        handle.transform.SetParent(weightCol.transform);
        scale.SendMessage("OnTriggerEnter", handle); // the weight's second collider
        scale.SendMessage("OnTriggerEnter", new GameObject("Dust").AddComponent<BoxCollider>());
        scale.SendMessage("OnTriggerEnter", Put<Rigidbody>("Can", Vector3.zero).GetComponent<Collider>());
        Assert.Equal(2.5f.ToString("n3") + " kg", readout.text);
        scale.SendMessage("OnTriggerExit", weightCol);
        scale.SendMessage("OnTriggerExit", handle);
        Assert.Equal(1f.ToString("n3") + " kg", readout.text);
        AssertNoErrors();
    }
}

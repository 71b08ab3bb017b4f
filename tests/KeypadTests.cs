/*
 * Tests the four-slot Lock4Digit keypad through its public calls and through what is wired to it:
 * a DisplayCombination with four text children, a blinking frame on OnFail, and listeners that
 * record the order in which events fire. The helpers build each piece with Spawn, whose callback
 * sets fields on the new component. Timed effects such as the blink fade and a sent number's
 * flight are checked after Seconds. Each test ends by checking that no errors were logged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class KeypadTests : GameTest
{
    /// <summary>A coloured 3D text as the scene has it: a renderer with its material, a TextMesh, a colour changer.</summary>
    static TextColorChanger Text(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the local transform, and a null parent leaves the object at the
        // scene root.
        go.transform.SetParent(parent, false);
        // ColorOf reads this renderer's material, so every text needs one.
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        go.AddComponent<TextMesh>();
        TextColorChanger t = go.AddComponent<TextColorChanger>();
        // The blink test expects the frame to fade back to this colour.
        t.startingColor = Color.white;
        return t;
    }

    /// <summary>
    /// Reads material, the per-renderer instance, so colours set on one text do not show up on
    /// another.
    /// </summary>
    static Color ColorOf(Component c) => c.GetComponent<MeshRenderer>().material.color;

    static Lock4Digit Keypad(int code, bool oneUse = true) =>
        Spawn<Lock4Digit>("Keypad", l => { l.unlockComb = code; l.oneUse = oneUse; });

    [Fact]
    public void TypedCodeShowsDigitsRedOnFailAndGreenWhenSolved()
    {
        Lock4Digit keypad = Keypad(1234);
        // The four Digit children become the display's slots in hierarchy order, so digits[0] is
        // the first typed digit.
        var display = Spawn<DisplayCombination>("Display", d =>
        {
            d.lockObj = keypad.gameObject;
            for (int i = 0; i < 4; i++) Text("Digit" + i, d.transform);
        });
        TextColorBlink blink = Text("Frame").gameObject.AddComponent<TextColorBlink>();
        var log = new List<string>();
        // The blink is a persistent listener; the lambdas that follow only record event order.
        keypad.events.OnFail.AddPersistentListener(blink.Trigger);
        keypad.events.OnFail.AddListener(() => log.Add("fail"));
        keypad.events.OnPush.AddListener(() => log.Add("push"));
        keypad.events.LateOnPush.AddListener(() => log.Add("late"));
        // Lets the spawned components run a frame before the text meshes are collected.
        Frames(1);
        TextMesh[] digits = display.GetComponentsInChildren<TextMesh>();

        // After typing 129 the fourth slot is empty, and every digit already shows red before any
        // unlock attempt.
        foreach (int d in new[] { 1, 2, 9 }) keypad.AddDigit(d);
        Assert.Equal(new[] { "1", "2", "9", "" }, digits.Select(t => t.text));
        Assert.All(digits, t => Assert.Equal(Color.red, ColorOf(t)));
        // 1290 does not match 1234, so OnFail fires, which starts the blink and logs "fail".
        Assert.False(keypad.tryUnlock());
        Seconds(0.5f);
        Color mid = ColorOf(blink);
        // White has g = 1 and red has g = 0, so a green channel near 0.5 means the blink is about
        // halfway through its fade.
        Assert.InRange(mid.g, 0.3f, 0.7f); // halfway from white to red
        Seconds(0.6f);
        Assert.Equal(Color.white, ColorOf(blink));

        // Removing the 9 frees the fourth slot. Then 3 and 4 fill the last two slots and 5 is
        // dropped.
        keypad.RemoveDigit();
        foreach (int d in new[] { 3, 4, 5 }) keypad.AddDigit(d); // the fifth digit finds no slot
        Assert.Equal(new[] { "1", "2", "3", "4" }, digits.Select(t => t.text));
        Assert.True(keypad.tryUnlock());
        Assert.All(digits, t => Assert.Equal(Color.green, ColorOf(t)));
        // The failed attempt fired no push. The success fired OnPush before LateOnPush.
        Assert.Equal(new[] { "fail", "push", "late" }, log);

        // A solved one-use lock ignores further input.
        keypad.RemoveDigit();
        // The removal was ignored, so the last slot still holds 4.
        Assert.Equal("4", digits[3].text);
        Assert.False(keypad.tryUnlock());
        Assert.True(keypad.done());
        AssertNoErrors();
    }

    [Fact]
    public void SentNumberFliesIntoItsSlotOnTime()
    {
        Lock4Digit keypad = Keypad(7);
        // The number starts six units along x from the keypad.
        var number = Spawn<SendableNumber>("Seven", n => { n.myValue = 7; n.transform.position = new Vector3(6, 0, 0); });
        var stray = Spawn<SendableNumber>("Stray", n => n.myValue = 1);
        Frames(1);

        stray.send(new GameObject("Shelf"));
        // Unity's overloaded == reports a destroyed object as null.
        Assert.True(stray == null); // no lock there: gone at once
        // Flies to slot index 3 over 2 seconds.
        number.send(keypad.gameObject, 2f, 3);
        Seconds(1f);
        // Halfway through the 2-second flight it has covered half the way from x = 6, so x is 3.
        Assert.Equal(3f, number.transform.position.x, 1);
        // The slot stays empty (-1) until the number arrives.
        Assert.Equal(-1, keypad.getCurrCombination()[3]);
        // The total of 2.05 s passes the 2-second flight, so the number is destroyed and slot 3
        // holds 7.
        Seconds(1.05f);
        Assert.True(number == null);
        Assert.Equal(new[] { -1, -1, -1, 7 }, keypad.getCurrCombination());
        Assert.True(keypad.tryUnlock()); // empty slots count as 0: 0007
        AssertNoErrors();
    }

    [Fact]
    public void ForceFailAndForceZeroUnlock()
    {
        // Not built with Keypad, so oneUse keeps whatever value the component starts with.
        Lock4Digit zero = Spawn<Lock4Digit>("ZeroLock", l => l.unlockComb = 0);
        Lock4Digit reusable = Keypad(1234, false);
        Frames(1);
        int fails = 0, pushes = 0;
        reusable.events.OnFail.AddListener(() => fails++);
        reusable.events.OnPush.AddListener(() => pushes++);

        reusable.ForceFail();
        // For a 1234 lock a forced zero unlock is just another wrong code, so both calls raise
        // OnFail.
        reusable.ForceZeroUnlock();
        Assert.Equal(2, fails);
        zero.ForceZeroUnlock();
        Assert.True(zero.done());

        // A lock that is not one-use opens again and again and never reports done.
        foreach (int d in new[] { 1, 2, 3, 4 }) reusable.AddDigit(d);
        Assert.True(reusable.tryUnlock());
        Assert.True(reusable.tryUnlock());
        // Each successful unlock of a reusable lock fires OnPush again.
        Assert.Equal(2, pushes);
        Assert.False(reusable.done());
        AssertNoErrors();
    }
}

/*
 * Tests hints for a room with two keypads whose hint keys name the first and second room. The
 * owner's request shows the hint for the first unsolved lock and sends it on channel 10, and a
 * wait blocks further requests. A member only gets hints the owner sends, and a tip is returned
 * once. Build also sets a HintCooldown of 0.5 on the room config.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HintTests : RoomTest
{
    Lock4Digit first, second;
    GameManager game;

    void Build()
    {
        first = Keypad(21, 1111, "Lobby.Room1");
        second = Keypad(22, 2222, "Lobby.Room2");
        game = Game(45, first, second);
        game.roomConfig.HintCooldown = 0.5f;
    }

    [Fact]
    public void HintOfTheFirstUnsolvedLockIsShownAndSentWithACooldown()
    {
        EnterRoom(Build);
        int shown = 0;
        game.eventsConfig.OnHintRecieved.AddListener(() => shown++);
        // With the first lock solved, the next request gives the second room's hint.
        Enter(first, 1, 1, 1, 1);
        GiveHintButton button = Spawn<GiveHintButton>("GiveHint", b => new GameObject("Label", typeof(Text)).transform.SetParent(b.transform));
        button.Use();
        Assert.Equal(1, shown);
        Assert.Equal(new byte[] { 0, 1, 0, 0, 0 }, Assert.Single(Sent(10)));
        Text text = Spawn<hintGetter>("HintPanel", h => h.hintText = new GameObject("HintText").AddComponent<Text>()).hintText;
        Assert.Equal("The second room.\nNext Hint: 30 seconds", text.text);

        // A second use during the wait sends nothing: after 29 seconds there is still only one
        // message.
        button.Use();
        Seconds(29);
        Assert.Single(Sent(10));
        // Just past 30 seconds, the options menu's give-hint action succeeds and the counts reach
        // two.
        Seconds(1.1f);
        GameObject click = EngineHost.CreatePrefab("Click");
        click.AddComponent<DigitSoundManager>();
        Spawn<OptionsSoundManager>("Menu", m =>
        {
            // OptionsSoundManager needs its sound prefabs set before it wakes, so one click prefab
            // fills every slot.
            m.LeftPrefab = m.RightPrefab = m.UpPrefab = m.DownPrefab = m.UsePrefab = m.UnusePrefab = click;
            m.gameObject.AddComponent<OptionsMenuController>();
        }).GetComponent<OptionsMenuController>().OnGiveHint();
        Assert.Equal(2, shown);
        Assert.Equal(2, Sent(10).Count);
        AssertNoErrors();
    }

    [Fact]
    public void NonOwnersGetHintsOnlyFromTheOwnerAndTipsAreReadOnce()
    {
        JoinRemoteRoom(Build);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        int tips = 0;
        game.eventsConfig.OnTipRecieved.AddListener(() => tips++);
        // A member's own request returns false and sends nothing.
        Assert.False(game.requestNewHint());
        Assert.Empty(Sent(10));
        // The owner's message sets the member's hint to the first room and starts a 30-second
        // timer.
        FromRemote(10, new byte[] { 0, 0, 0, 0, 0 });
        Assert.Equal("The first room.", game.getHint());
        Assert.Equal(30, game.getHintTimer(), 0);

        game.onGameTip("Look up");
        Assert.Equal(1, tips);
        Assert.Equal("Look up", game.getTip());
        // getTip empties the tip after returning it, so a second read gives an empty string.
        Assert.Equal("", game.getTip());
        AssertNoErrors();
    }

    [Fact]
    public void OwnerGetsNoHintsWhenHintsAreOff()
    {
        // The lobby callback turns hints off before the room loads, so even the owner is refused.
        EnterRoom(Build, () => Net.ToggleHints());
        Assert.False(game.requestNewHint());
        Assert.Empty(Sent(10));
        AssertNoErrors();
    }
}

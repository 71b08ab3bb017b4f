/*
 * Tests the room clock and the end-of-game path of a GameManager built inside a room through
 * RoomTest's EnterRoom. It covers time messages on channel 10, win and lose handling, the stats
 * written to lobby data and the return to the lobby. It also checks the checkTime and countdown
 * helpers. Room creates the game with the given length in minutes and stores it in the game field,
 * and each test advances simulated seconds and checks counters hooked to the manager's events.
 */
using System.Globalization;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RoomClockTests : RoomTest
{
    GameManager game;

    void Room(float minutes, System.Action inLobby = null) => EnterRoom(() => game = Game(minutes, Keypad(21, 1)), inLobby);

    [Fact]
    public void OwnerSendsTimeAndWinStoresStatsThenReturnsAllToTheLobby()
    {
        Room(3);
        int wins = 0;
        game.eventsConfig.OnVictory.AddListener(() => wins++);
        TextMesh clock = Spawn<playerTimerUpdater>("Clock", c => c.gameObject.AddComponent<TextMesh>()).GetComponent<TextMesh>();
        // At 61.5 seconds into a 3-minute room, 180 - 61.5 = 118.5 seconds are left, shown as
        // 01:58.
        Seconds(61.5f);
        // Exactly one time message has been sent: byte 0 is 1 and bytes 1 to 4 hold a float of
        // seconds left, between 119 and 120.
        byte[] time = Assert.Single(Sent(10));
        Assert.Equal(1, time[0]);
        Assert.InRange(System.BitConverter.ToSingle(time, 1), 119f, 120f);
        Assert.Equal("01:58", clock.text);

        Assert.True(game.requestNewHint());
        // A comma-decimal culture checks that the stored numbers are written so that they parse
        // with the invariant culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        game.Win();
        // The second Win does not fire OnVictory again.
        game.Win();
        Assert.Equal(1, wins);
        Assert.Equal("1", SteamMatchmaking.GetLobbyData(Lobby, "hintsUsed"));
        // timeLeft holds about 1.025, which is 61.5 / 60, the minutes already played, not the
        // 118.5 seconds remaining.
        Assert.InRange(float.Parse(SteamMatchmaking.GetLobbyData(Lobby, "timeLeft"), CultureInfo.InvariantCulture), 1f, 1.1f);
        Assert.InRange(Net.timeLeft, 1f, 1.1f);
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

        // Within 7.1 seconds of the win everyone is back in scene 0, with gameStarted at f.
        Seconds(7.1f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("f", SteamMatchmaking.GetLobbyData(Lobby, "gameStarted"));
        TextMesh hints = Spawn<HintsUsedUpdater>("Hints").GetComponent<TextMesh>();
        TextMesh minutes = Spawn<LeftTimeUpdater>("Minutes").GetComponent<TextMesh>();
        // The 1.1 seconds let the updaters fill their text: 1 hint, and minutes of the form 1.0x.
        Seconds(1.1f);
        Assert.Equal("1", hints.text);
        Assert.Matches(@"^1\.0\dmins$", minutes.text);
        AssertNoErrors();
    }

    [Fact]
    public void TimeOutFiresOnceInTimeModeAndLoseReturnsToTheLobby()
    {
        // 0.05 minutes is 3 seconds, and checkTime's 0.02 minutes is 1.2 seconds.
        Room(0.05f);
        int timeOuts = 0, defeats = 0, late = 0;
        game.eventsConfig.OnTimeOut.AddListener(() => timeOuts++);
        game.eventsConfig.OnDefeat.AddListener(() => defeats++);
        checkTime check = Spawn<checkTime>("Check", c => c.ifLessThanMinutesRemaining = 0.02f);
        check.Then.AddListener(() => late++);
        // With 3 seconds left the check does not fire; 2 seconds later about 1 second is left,
        // under 1.2, so it does.
        check.Trigger();
        Assert.Equal(0, late);
        Seconds(2);
        check.Trigger();
        Assert.Equal(1, late);
        Seconds(2);
        // By 4 seconds the clock has run out, and OnTimeOut has fired once.
        Assert.Equal(1, timeOuts);

        game.Lose();
        Assert.Equal(1, defeats);
        // After Lose the room is still loaded at 3.9 seconds and has been left by 4.1.
        Seconds(3.9f);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Seconds(0.2f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1, timeOuts);
        AssertNoErrors();
    }

    [Fact]
    public void RemoteTimeIsTakenAndWithoutTimeModeNothingTimesOut()
    {
        // Toggling time in the lobby enters a room without time mode, so the clock can pass zero
        // without a timeout.
        Room(3, () => Net.ToggleTime());
        int timeOuts = 0;
        game.eventsConfig.OnTimeOut.AddListener(() => timeOuts++);
        // A remote time message, type 1 followed by 0.5 seconds, replaces the local clock value.
        FromRemote(10, new byte[] { 1 }.Concat(System.BitConverter.GetBytes(0.5f)).ToArray());
        Assert.InRange(game.Timer, 0.4f, 0.5f);
        Seconds(1);
        Assert.True(game.Timer < 0);
        Assert.Equal(0, timeOuts);
        AssertNoErrors();
    }

    [Fact]
    public void CountdownShowsTimeAndTimesOutUnlessStopped()
    {
        StartLobby();
        int started = 0, timedOut = 0, stopped = 0;
        // 0.05 minutes is 3 seconds, started 1 second after Trigger; the child TextMesh serves as
        // the display.
        countdown timer = Spawn<countdown>("Countdown", c =>
        {
            c.minutes = 0.05f;
            c.triggerDelay = 1;
            new GameObject("Display", typeof(TextMesh)).transform.SetParent(c.transform);
        });
        timer.events.OnTrigger.AddListener(() => started++);
        timer.events.OnTimeout.AddListener(() => timedOut++);
        timer.events.OnStop.AddListener(() => stopped++);
        timer.Trigger();
        Seconds(0.9f);
        Assert.Equal(0, started);
        Seconds(1.2f);
        Assert.Equal(1, started);
        // At 2.1 s the countdown has run 1.1 of its 3 seconds, leaving 1.9, which is shown as
        // 00:01.
        Assert.Equal("00:01", timer.GetComponentInChildren<TextMesh>().text);
        Seconds(2);
        Assert.Equal(1, timedOut);

        timer.Trigger();
        Seconds(1.1f);
        // Stopped 1.1 s after Trigger, which is 0.1 s into the countdown, it fires OnStop and no
        // second timeout.
        timer.Stop();
        Seconds(4);
        Assert.Equal(1, timedOut);
        Assert.Equal(1, stopped);
        AssertNoErrors();
    }
}

/*
 * Exercises challenge mode, which the lobby callback turns on before a room of two keypads loads.
 * Each solved lock sends progress on channel 3. Progress from the other team comes back as tips
 * and a best percentage, and reaching the full lock count marks the local team lost.
 */
using UnityEngine.UI;
using Xunit;

public class ChallengeTests : RoomTest
{
    Lock4Digit first, second;
    GameManager game;

    void Room() => EnterRoom(() =>
    {
        first = Keypad(21, 1111);
        second = Keypad(22, 2222);
        game = Game(45, first, second);
    }, () => Net.ToggleChallengeMode());

    [Fact]
    public void ProgressIsSentAndRemoteProgressShowsAsTipsUntilTheTeamLoses()
    {
        Room();
        ChallengeManager challenge = ChallengeManager.S;
        Assert.Equal(2, challenge.totalLocks);
        Enter(first, 1, 1, 1, 1);
        Assert.Equal(1, challenge.localProgress);
        Assert.Equal(Ints(1), Assert.Single(Sent(3)));
        Text done = Spawn<CompletionUpdater>("Completion", c => c.gameObject.AddComponent<Text>()).GetComponent<Text>();
        // One lock of two solved shows as 50%.
        Assert.Equal("50%", done.text);

        FromRemote(3, Ints(1));
        Assert.Equal("Remote is 50% done", game.getTip());
        Assert.Equal(50, challenge.getBestPercentage());
        Assert.False(challenge.lost);
        // Remote progress of 2 out of 2 locks marks the local team as lost.
        FromRemote(3, Ints(2));
        Assert.True(challenge.lost);
        AssertNoErrors();
    }

    [Fact]
    public void RoomsStaySeparateAndBadProgressIsIgnored()
    {
        Room();
        // A value above the lock total or below zero changes neither the best percentage nor the
        // tip.
        FromRemote(3, Ints(3));
        FromRemote(3, Ints(-1));
        Assert.Equal(0, ChallengeManager.S.getBestPercentage());
        Assert.Equal("", game.getTip());

        // In challenge mode a remote code for the second keypad does not solve it, and a hint
        // request returns true yet sends nothing on channel 10.
        FromRemote(22, Ints(2, 2, 2, 2));
        Assert.False(second.done());
        Assert.True(game.requestNewHint());
        Assert.Empty(Sent(10));

        Enter(second, 2, 2, 2, 2);
        Enter(first, 1, 1, 1, 1);
        // Solving the second lock before the first sends 2 both times.
        Assert.Equal(new[] { Ints(2), Ints(2) }, Sent(3));
        AssertNoErrors();
    }
}

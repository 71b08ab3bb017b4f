/*
 * Checks which achievement IDs each room reports by building a room, driving it, then comparing
 * SteamStandIn.Achievements with the expected list. Room one has two keypads, a game manager and
 * one lore item. Build is the setup handed to the room entry helpers, and its wiring makes the
 * exit keypad complete room one. The last test shows that achievements are refused right after the
 * lobby loads and accepted two frames later.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AchievementTests : RoomTest
{
    interactableObjectNetwork diary;
    Lock4Digit first, exit;
    GameManager game;
    Room1AchievementController room1;

    void Build()
    {
        diary = Spawn<interactableObjectNetwork>("Diary", i => { i.isGrabbable = true; i.GetComponent<networkGrabbable>().netID = 25; });
        first = Keypad(21, 1);
        exit = Keypad(22, 2);
        game = Game(45, first, exit);
        // The diary is the only lore item given to the room controller, so grabbing it alone earns
        // the lore award.
        room1 = Spawn<Room1AchievementController>("Achievements", a => a.achConfig.loreItems = new[] { diary.gameObject });
        // Wiring the exit keypad's push to completeRoom is what turns entering its code into a
        // room completion; without it no COMPLETE award appears.
        exit.events.OnPush.AddListener(room1.completeRoom);
    }

    void Room1() => EnterRoom(Build);

    [Fact]
    public void RoomOneAwardsLoreCompletionOnTimeNoHintsAndBounds()
    {
        Room1();
        Grab(Controller(), diary);
        Enter(exit, 0, 0, 0, 2);
        room1.outOfBounds();
        // Assert.Equal compares the sequences element by element, so the awards must arrive in
        // exactly this order: lore, timed, no-hint, completion, then bounds.
        Assert.Equal(new[] { "ACH_LORE_COLD_AS_ICE", "ACH_TIMEDCOMP_COLD_AS_ICE", "ACH_NOHINTCOMP_COLD_AS_ICE",
            "ACH_COMPLETE_COLD_AS_ICE", "ACH_BOUNDS_COLD_AS_ICE" }, SteamStandIn.Achievements);
        AssertNoErrors();
    }

    [Fact]
    public void LateRoomWithAHintOnTheFirstLockEarnsOnlyCompletion()
    {
        Room1();
        // A hint taken by the owner before the room is done costs the no-hint award.
        Assert.True(game.requestNewHint());
        // At 29 minutes in, the timed award is lost but completion is still granted.
        game.setTime(29 * 60);
        Enter(exit, 0, 0, 0, 2);
        Assert.Equal(new[] { "ACH_COMPLETE_COLD_AS_ICE" }, SteamStandIn.Achievements);
        AssertNoErrors();
    }

    [Fact]
    public void MemberWhoReceivedTheOwnersHintEarnsNoNoHintsAward()
    {
        JoinRemoteRoom(Build);
        // Receiving the owner's hint message on channel 10 is enough to lose the no-hint award,
        // while the timed award stays.
        FromRemote(10, new byte[] { 0, 0, 0, 0, 0 });
        Enter(exit, 0, 0, 0, 2);
        Assert.Equal(new[] { "ACH_TIMEDCOMP_COLD_AS_ICE", "ACH_COMPLETE_COLD_AS_ICE" }, SteamStandIn.Achievements);
        AssertNoErrors();
    }

    [Fact]
    public void OtherRoomsAwardCompletionOnTimeAndNoHints()
    {
        HollowAchievementManager hollow = null;
        IllusionAchievementManager illusion = null;
        MineAchievementManager mine = null;
        EnterRoom(() =>
        {
            Game(45, Keypad(21, 1));
            // An AchievementRoomTime of 30 lets completion right after entering count as on time
            // for each of the three managers.
            hollow = Spawn<HollowAchievementManager>("Hollow", m => m.AchievementRoomTime = 30);
            illusion = Spawn<IllusionAchievementManager>("Illusion", m => m.AchievementRoomTime = 30);
            mine = Spawn<MineAchievementManager>("Mine", m => m.AchievementRoomTime = 30);
        });
        hollow.completeRoom();
        illusion.completeRoom();
        mine.completeRoom();
        foreach (string room in new[] { "HOLLOW", "ILLUSION", "MINE" })
            foreach (string kind in new[] { "COMPLETE", "TIMEDCOMP", "NOHINTCOMP" })
                Assert.Contains("ACH_" + kind + "_" + room, SteamStandIn.Achievements);
        AssertNoErrors();
    }

    [Fact]
    public void AchievementsWaitForTheUsersStats()
    {
        LobbyScene.Install();
        SceneManager.LoadScene(0);
        // Right after the lobby loads, setAchievement returns false and records nothing; two
        // frames later the same call succeeds and the list holds just that one ID.
        Assert.False(AchievementManager.S.setAchievement("ACH_BOUNDS_COLD_AS_ICE"));
        Frames(2);
        Assert.True(AchievementManager.S.setAchievement("ACH_BOUNDS_COLD_AS_ICE"));
        Assert.Equal(new[] { "ACH_BOUNDS_COLD_AS_ICE" }, SteamStandIn.Achievements);
        AssertNoErrors();
    }
}

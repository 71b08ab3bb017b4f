/*
 * Sets this room's achievements through the Steam user stats API when completeRoom is called.
 * Start requests the local user's stats, and completeRoom reads the remaining time and the hint
 * count from GameManager.
 */
using UnityEngine;
using Steamworks;

//Handles the editor based achievements, wholesale room completion

public class HollowAchievementManager : MonoBehaviour
{
    public float AchievementRoomTime;
    [HideInInspector]
    public string AchFinishedID = "ACH_COMPLETE_HOLLOW";
    [HideInInspector]
    public string AchFinishedOnTimeID = "ACH_TIMEDCOMP_HOLLOW";
    [HideInInspector]
    public string AchFinishedNoHintsID = "ACH_NOHINTCOMP_HOLLOW";
    void Awake()
    {
    }
    void Start()
    {
        SteamUserStats.RequestUserStats(SteamUser.GetSteamID());
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void completeRoom()
    {
        if (GameManager.instance && AchievementManager.instance)
        {
            // Remaining seconds are compared with a threshold in minutes: with AchievementRoomTime
            // 15, 1000 s left passes because 1000 >= 900.
            if (GameManager.instance.getTimeNum() >= AchievementRoomTime*60)
            {
                setAchievement(AchFinishedOnTimeID);
            }
            if (GameManager.instance.getHintCounter() == 0)
            {
                setAchievement(AchFinishedNoHintsID);
            }
            // The completion achievement is set on every call, whatever the time and hint checks
            // gave.
            setAchievement(AchFinishedID);
        }
        else
        {
            Debug.LogWarning("Either the game or the achievement manager has not been properly initialized. Did you start the game from lobby? Is steam running?");
        }
    }

    public bool setAchievement(string name)
    {
        SteamUserStats.SetAchievement(name);

        // Stats are stored after each achievement, and the result of the store is returned.
        return SteamUserStats.StoreStats();
    }
}

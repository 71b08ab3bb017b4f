/*
 * Unlocks Steam achievements when the room is solved: completion always, plus a timed one and a
 * no-hint one when their conditions hold. Start requests the user's stats from Steam, and each
 * unlock sets the achievement and stores the stats at once.
 */
using Steamworks;
using UnityEngine;

public class MineAchievementManager : MonoBehaviour
{
    public float AchievementRoomTime;

    [HideInInspector]
    public string AchFinishedID = "ACH_COMPLETE_MINE";
    [HideInInspector]
    public string AchFinishedOnTimeID = "ACH_TIMEDCOMP_MINE";
    [HideInInspector]
    public string AchFinishedNoHintsID = "ACH_NOHINTCOMP_MINE";


    void Awake()
    {

    }
    // Use this for initialization
    void Start()
    {
        SteamUserStats.RequestUserStats(SteamUser.GetSteamID());
    }

    // Update is called once per frame
    void Update()
    {

    }

    // Room hooks this method up to the Unity event OnSolved
    public void completeRoom()
    {
        if (GameManager.instance && AchievementManager.instance)
        {
            // AchievementRoomTime is in minutes and is converted to seconds; a value of 15 needs
            // getTimeNum to return at least 900.
            if (GameManager.instance.getTimeNum() >= AchievementRoomTime * 60f)
            {
                setAchievement(AchFinishedOnTimeID);
            }
            if (GameManager.instance.getHintCounter() == 0)
            {
                setAchievement(AchFinishedNoHintsID);
            }
            setAchievement(AchFinishedID);
        }
        else
        {
            Debug.LogWarning("Either the game or the achievement manager has not been properly initialized. Did you start the game from lobby? Is steam running?");
        }
    }

    private void setAchievement(string name)
    {
        SteamUserStats.SetAchievement(name);
        SteamUserStats.StoreStats();
    }
}

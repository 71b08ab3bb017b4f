/*
 * Unlocks platform achievements, but only after the current user's stats have arrived. Start
 * registers the callbacks and requests the stats, and a successful response sets hasStats. From
 * then on, setAchievement marks the achievement and pushes it with StoreStats. The object persists
 * across scene loads, so the flag and the callbacks survive.
 */
using UnityEngine;
using Steamworks;

public class AchievementManager : Singleton<AchievementManager> {

    protected Callback<UserStatsReceived_t> Callback_userStatsReceived;
    protected Callback<UserStatsStored_t> Callback_userStatsStored;
    protected Callback<UserAchievementStored_t> Callback_userAchievementStored;

    /// <summary>
    /// A failed stats response leaves this false, so every setAchievement call returns false
    /// without touching the API.
    /// </summary>
    bool hasStats;

    void Awake () {
        DontDestroyOnLoad(gameObject);
	}

    void Start() {
        Callback_userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        Callback_userStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        Callback_userAchievementStored = Callback<UserAchievementStored_t>.Create(OnUserAchievementStored);
        SteamUserStats.RequestUserStats(SteamUser.GetSteamID());
    }

    void OnUserStatsReceived(UserStatsReceived_t result) {
        if (result.m_eResult == EResult.k_EResultOK) {
            hasStats = true;
        } else {
            Debug.LogWarning("Received bad stats : " + result.m_eResult.ToString());
        }
    }

    void OnUserStatsStored(UserStatsStored_t result) {
    }

    void OnUserAchievementStored(UserAchievementStored_t result) {
    }

    public bool setAchievement(string name) {
        if(hasStats) {
            SteamUserStats.SetAchievement(name);
            return SteamUserStats.StoreStats();
        } else {
            return false;
        }
    }

    /// <summary>
    /// Same as setAchievement, but the StoreStats result is discarded.
    /// </summary>
    public void setAchievementNoConfirmation(string name) {
        setAchievement(name);
    }
}

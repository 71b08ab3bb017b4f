/*
 * Tracks this room's achievement conditions and reports them to the AchievementManager singleton.
 * Lore pickups go through checkIfLore, which rechecks the lore achievement on every call.
 * completeRoom reads time and hint count from GameManager to decide the timed and no-hint awards.
 * outOfBounds awards the bounds achievement directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class Room1AchievementController : Singleton<Room1AchievementController>
{
    [System.Serializable]
    public class AchievementConfigData
    {
        /// <summary>
        /// The set of objects that count as lore; the lore achievement needs every one of them
        /// picked up.
        /// </summary>
        public GameObject[] loreItems;
        /// <summary>
        /// Given in minutes: completeRoom multiplies it by 60, so the default 30 is compared
        /// against 1800.
        /// </summary>
        public float AchievementRoomTime = 30.0f;

        [HideInInspector] public string AchFinishedID = "ACH_COMPLETE_COLD_AS_ICE";
        [HideInInspector] public string AchFinishedOnTimeID = "ACH_TIMEDCOMP_COLD_AS_ICE";
        [HideInInspector] public string AchFinishedNoHintsID = "ACH_NOHINTCOMP_COLD_AS_ICE";
        [HideInInspector] public string AchReadLoreID = "ACH_LORE_COLD_AS_ICE";
        [HideInInspector] public string AchBoundsID = "ACH_BOUNDS_COLD_AS_ICE";
    }

    [System.Serializable]
    public class AchievementStateData
    {
        /// <summary>
        /// A set, so picking up the same lore object twice still counts once toward the total.
        /// </summary>
        public HashSet<GameObject> loreItemsPickedUp;
        protected bool AchFinishedCompl = false;
        protected bool AchFinishedOnTimeCompl = false;
        protected bool AchFinishedNoHintsCompl = false;
        protected bool AchReadLoreCompl = false;
    }

    public AchievementConfigData achConfig;
    private AchievementStateData achState;


    /// <summary>
    /// Creates the state in Awake so the set exists before any other object's Start can call
    /// checkIfLore.
    /// </summary>
    private void Awake()
    {
        achState = new AchievementStateData();
        achState.loreItemsPickedUp = new HashSet<GameObject>();
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}


    /// <summary>
    /// Matches by instance id against the configured lore list. Non-lore objects are ignored but
    /// still trigger the completion check.
    /// </summary>
    public void checkIfLore(GameObject newObj)
    {
        foreach (var lore in achConfig.loreItems)
        {
            if (lore.GetInstanceID() == newObj.GetInstanceID())
            {
                achState.loreItemsPickedUp.Add(newObj);
                break;
            }
        }
        checkLoreAchievement();
    }

    private void checkLoreAchievement()
    {
        // Needs both managers present; the award fires when the picked-up count equals the
        // configured lore count, e.g. 5 of 5.
        if (Singleton<GameManager>.instance && Singleton<AchievementManager>.instance && achState.loreItemsPickedUp.Count == achConfig.loreItems.Length)
        {
                Singleton<AchievementManager>.instance.setAchievement(achConfig.AchReadLoreID);
        }
    }

    public void completeRoom()
    {
        if(Singleton<GameManager>.instance && Singleton<AchievementManager>.instance)
        {
            // check achievements
            float time = Singleton<GameManager>.instance.getTimeNum();
            // With the default 30, this awards the timed achievement when getTimeNum reports 1800
            // or more.
            if (time >= achConfig.AchievementRoomTime * 60.0f)
            {
                Singleton<AchievementManager>.instance.setAchievement(achConfig.AchFinishedOnTimeID);
            }

            int count = Singleton<GameManager>.instance.getHintCounter();
            if (count == 0)
            {
                Singleton<AchievementManager>.instance.setAchievement(achConfig.AchFinishedNoHintsID);
            }

            // The plain completion achievement is set unconditionally whenever both managers
            // exist, after the timed and no-hint checks.
            Singleton<AchievementManager>.instance.setAchievement(achConfig.AchFinishedID);
        }
        else
        {
            Debug.LogWarning("Either the game or the achievement manager has not been properly initialized. Did you start the game from lobby? Is steam running?");
        }

    }

    /// <summary>
    /// Only needs the AchievementManager, unlike completeRoom, which also requires the GameManager.
    /// </summary>
    public void outOfBounds()
    {
        if (Singleton<AchievementManager>.instance)
        {
            Singleton<AchievementManager>.instance.setAchievement(achConfig.AchBoundsID);
        }
        else
        {
            Debug.LogWarning("Either the game or the achievement manager has not been properly initialized. Did you start the game from lobby? Is steam running?");
        }
    }
}

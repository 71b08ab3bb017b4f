/*
 * Tracks one room's countdown, the hint cooldown and the end of the game. Awake turns the
 * configured minutes into seconds and finds the hint locks. Update counts both timers down every
 * frame, fires the time-out once and, on the lobby owner, sends the timer over networkTimeAndHelp
 * after each whole minute. requestNewHint picks the first lock not yet done and applies it through
 * onNetworkHint, and UI scripts read the results through the get methods. Win and Lose fire their
 * events and, after a delay, the owner clears the game-started flag on NetworkManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Steamworks;

//The GameManager is used as a central hub of information that keeps track of time and win/lose conditions.

[RequireComponent(typeof(networkTimeAndHelp))]

public class GameManager : Singleton<GameManager>
{
    [System.Serializable]
    public class RoomConfigData
    {
        /// <summary>
        /// Minutes; Awake and getMaxTimeNum multiply by 60 to get seconds.
        /// </summary>
        public float TotalRoomTime = 45f;
        /// <summary>
        /// Minutes between hints; onNetworkHint turns it into seconds, so 5 gives a 300 s cooldown.
        /// </summary>
        public float HintCooldown = 5f;
        /// <summary>
        /// Hints are offered in this order, and each object needs an IUnlockable on itself or a
        /// child.
        /// </summary>
        public GameObject[] locksInHintOrder;
        public GameObject RoomMusic;
        public FogSettingsLoader NoVRFog;
        public FogSettingsLoader VRFog;
    }

    [System.Serializable]
    public class RoomStateData
    {
        public float RemainingRoomTime;
        /// <summary>
        /// Starts at 0, so the first hint can be requested at once.
        /// </summary>
        public float RemainingHintTime;
    }

    [System.Serializable]
    public class SceneData
    {
        public int VictorySceneIndex;
        public int DefeatSceneIndex;
        /// <summary>
        /// Seconds between victory and the owner clearing the game-started flag; defeat uses a
        /// fixed 4 s instead.
        /// </summary>
        public float sceneLoadDelay = 7f;
    }

    [System.Serializable]
    public class Events
    {
        public UnityEvent OnVictory;
        public UnityEvent OnDefeat;
        public UnityEvent OnTimeOut;
        public UnityEvent OnHintRecieved;
        public UnityEvent OnTipRecieved;
    }

    public RoomConfigData roomConfig;
    public SceneData sceneConfig;
    public Events eventsConfig;
    RoomStateData roomState;
    private networkTimeAndHelp netScript;

    //hints
    private IUnlockable[] myLocksHint;
    /// <summary>
    /// Index into myLocksHint of the lock last hinted; it only grows, so earlier locks are never
    /// offered again.
    /// </summary>
    private int hintCounter = 0;
    /// <summary>
    /// Counts every hint applied through onNetworkHint; the achievement managers check it for zero
    /// and Win reports it.
    /// </summary>
    private int totalHintsTaken = 0;
    private string currentHint = string.Empty;
    private string currentTip = string.Empty;
    private string nextHint;
    private string seconds;

    //gameover
    private bool gameover;

    /// <summary>
    /// Remaining room time in seconds, stored in roomState.
    /// </summary>
    public float Timer
    {
        get
        {
            return roomState.RemainingRoomTime;
        }
        protected set
        {
            roomState.RemainingRoomTime = value;
        }
    }

    void Awake()
    {
        netScript = GetComponent<networkTimeAndHelp>();
        roomState = new RoomStateData();
        // Because this runs in Awake, scripts that read the timer in their Start already see the
        // full time, e.g. 45 minutes gives 2700.
        Timer = roomConfig.TotalRoomTime * 60;

        int locksAmount = roomConfig.locksInHintOrder.Length;
        myLocksHint = new IUnlockable[locksAmount];
        for (int i = 0; i < locksAmount;i++)
        {
            myLocksHint[i] = roomConfig.locksInHintOrder[i].GetComponentInChildren<IUnlockable>();
        }
    }

    void Start()
    {
        if (NetworkManager.instance)
        {
            if (NetworkManager.instance.isVR)
            {
                if (roomConfig.VRFog)
                {
                    roomConfig.VRFog.Trigger();
                }
            }
            else
            {
                if (roomConfig.NoVRFog)
                {
                    roomConfig.NoVRFog.Trigger();
                }
            }
        }
        UpdateContents();
        switchPPProfile();

        if (LocalizationManager.instance)
        {
            // The two hint strings are read again whenever the language changes; OnDestroy removes
            // this listener.
            LocalizationManager.instance.myEvents.OnChange.AddListener(UpdateContents);
        }
     }

    public void UpdateContents()
    {
        if (LocalizationManager.instance)
        {
            nextHint = LocalizationManager.instance.GetLocalizedValue("Room.Hints.NextHint");
            seconds = LocalizationManager.instance.GetLocalizedValue("Room.Hints.Seconds");
        }
        else
        {
            nextHint = "Next Hint: ";
            seconds = " seconds";
        }
    }

    // Update is called once per frame
    void Update()
    {
        Timer -= Time.deltaTime;
        roomState.RemainingHintTime -= Time.deltaTime;
        // timeover makes this branch run once; the event fires only in time mode, but the flag is
        // set either way.
        if (Timer < 0 && !timeover)
        {
            if (NetworkManager.instance && NetworkManager.instance.timeMode)
            {
                OutOfTime();
            }
            timeover = true;
        }
        else if (sendTimeBool && Timer < (roomConfig.TotalRoomTime - sendTimeCounter) * 60)
        {
            // The threshold drops by 60 s each time, so with 45 minutes a send happens below
            // 44:00, then 43:00 and so on. After the send below 2:00 the counter reaches 44, which
            // is over 43, and sending stops.
            sendTimeCounter++;

            if(sendTimeCounter > roomConfig.TotalRoomTime - 2)
            {
                sendTimeBool = false;
            }

            // Only the lobby owner sends the time; other clients just count down locally.
            if (NetworkManager.instance && NetworkManager.instance.IsLocalOwner())
            {
                netScript.sendTime(Timer);
            }
        }
    }
    private bool sendTimeBool = true;
    private int sendTimeCounter = 1;
    private bool timeover = false;

    public void Win()
    {
        // Only the first call has any effect.
        if (!gameover)
        {
            eventsConfig.OnVictory.Invoke();
            StartCoroutine(loadVicScene());
            gameover = true;

            //Send team info to network manager
            if(NetworkManager.instance && NetworkManager.instance.IsLocalOwner())
            {
                NetworkManager.instance.hintsUsed = totalHintsTaken;
                // Stores elapsed minutes: with 45 minutes and 600 s left, (2700 - 600) / 60 = 35.
                NetworkManager.instance.timeLeft = (((roomConfig.TotalRoomTime * 60) - (roomState.RemainingRoomTime)) / 60);
            }
        }
    }

    IEnumerator loadVicScene()
    {
        yield return new WaitForSeconds(sceneConfig.sceneLoadDelay);

        if (NetworkManager.instance && NetworkManager.instance.IsLocalOwner())
        {
            NetworkManager.instance.SetGameStarted(false);
        }
    }

    public void Lose()
    {
        // Unlike Win there is no gameover check, so each call fires OnDefeat and starts another
        // delayed coroutine.
        gameover = true;
        eventsConfig.OnDefeat.Invoke();
        StartCoroutine(loadDefScene());
    }

    IEnumerator loadDefScene()
    {
        yield return new WaitForSeconds(4f);

        if (NetworkManager.instance && NetworkManager.instance.IsLocalOwner())
        {
            NetworkManager.instance.SetGameStarted(false);
        }
    }

    void OutOfTime()
    {
        eventsConfig.OnTimeOut.Invoke();
    }

    //for other scripts if they need to know how long is left
    public void setTime(float newtime)
    {
        Timer = newtime;
    }

    public string getTime()
    {
        string currentTime = "";
        // Example: 125.7 s gives minutes "02" and seconds 125 % 60 = 5, shown as "05", so "02:05".
        currentTime += ((int)(Timer / 60)).ToString("#00");
        currentTime += ":";
        currentTime += ((int)Timer % 60).ToString("00");
        return currentTime;
    }
    public float getTimeNum()
    {
        return Timer;
    }
    public float getMaxTimeNum()
    {
        return roomConfig.TotalRoomTime * 60;
    }

    public bool requestNewHint()
    {
        if (NetworkManager.instance)
        {
            if (NetworkManager.instance.IsLocalOwner() || NetworkManager.instance.isChallenge)
            {
                if (NetworkManager.instance.hintsAllowed && roomState.RemainingHintTime <= 0f)
                {
                    // Locks that report done are skipped, but never past the last index, so the
                    // last lock is offered even when it reports done.
                    while(hintCounter < (myLocksHint.Length - 1) && myLocksHint[hintCounter].done(true))
                    {
                        hintCounter++;
                    }

                    // This is false only when myLocksHint is empty, because hintCounter then stays
                    // 0.
                    if (hintCounter < myLocksHint.Length)
                    {
                        // In challenge mode the hint stays local; otherwise its index is also sent
                        // over the network.
                        if (!NetworkManager.instance.isChallenge)
                        {
                            netScript.sendHelp(hintCounter);
                        }
                        onNetworkHint(hintCounter);

                        return true;
                    }
                }
            }
        }
        return false;
    }

    public void onNetworkHint(int hintIndex)
    {
        currentHint = myLocksHint[hintIndex].getHint();
        totalHintsTaken++;
        // Restarts the cooldown, so requestNewHint refuses until it runs out.
        roomState.RemainingHintTime = roomConfig.HintCooldown*60;

        eventsConfig.OnHintRecieved.Invoke();
    }

    public void onGameTip(string text)
    {
        currentTip = text;
        eventsConfig.OnTipRecieved.Invoke();
    }

    public int getHintCounter()
    {
        return totalHintsTaken;
    }

    public string getHint()
    {
        return currentHint;
    }

    public string getTip()
    {
        string tip = currentTip;
        // Cleared on read, so each tip comes back once and later calls get an empty string.
        currentTip = string.Empty;
        return tip;
    }

    public string getHintRemaining()
    {
        // getHintTimer is clamped at 0 and F0 rounds, so 299.6 s shows as 300.
        return nextHint+getHintTimer().ToString("F0") + seconds;
    }

    public float getHintTimer()
    {
        if (roomState.RemainingHintTime < 0f)
        {
            return 0f;
        }
        else return roomState.RemainingHintTime;
    }

    private void OnDestroy()
    {
        if (LocalizationManager.instance)
        {
            LocalizationManager.instance.myEvents.OnChange.RemoveListener(UpdateContents);
        }

        // Stops any scene-end coroutine still waiting, so it cannot act after this object is gone.
        StopAllCoroutines();
        base.OnDestroy();
    }

    void switchPPProfile()
    {
    }

    public void allowNavArea(string name)
    {
        // Both movement components are looked up on the main camera's parents, and each one found
        // is given the area name.
        var teleport = Camera.main.GetComponentInParent<VRTK.VRTK_BasicTeleport>();
        if (teleport)
        {
            teleport.allowArea(name);
        }

        var dpad = Camera.main.GetComponentInParent<dpadMovement>();
        if (dpad)
        {
			dpad.allowArea(name);
		}

	}

}

/*
 * Tracks each player's progress through a room's locks in challenge mode and shares it over the
 * network. Reset takes a snapshot of the player list and zeroes the progress array. It also hooks
 * a solved callback onto each lock in hint order, so solving lock n calls moveProgress(n).
 * moveProgress records and broadcasts the local count, while Parse applies counts received from
 * other players, posts a game tip and sets lost once someone reaches the total. Parse,
 * moveProgress and getBestPercentage rely on memberIDs and progress, which only Reset fills, and
 * each change fires events.OnUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

//needs to be on its own gameobject with networkbroadcaster

public class ChallengeManager : Singleton<ChallengeManager>
{
    [System.Serializable]
    public class ButtonEvents
    {
        public UnityEvent OnUpdate;
    }
    public ButtonEvents events;

    private List<ulong> memberIDs;
    public int[] progress;
    /// <summary>
    /// Stays -1 until Reset sets it to the number of locks in hint order.
    /// </summary>
    private int _totalLocks = -1;
    public int totalLocks { get { return _totalLocks; } }
    private int myProgress = 0;
    public int localProgress { get { return myProgress; } }
    public bool lost = false;

    // Use this for initialization
    void Start()
    {
    }

    public void Parse(ulong remoteId, byte[] data)
    {
        //handle progress updates

        if (data == null || data.Length < sizeof(int) || memberIDs == null)
        {
            return;
        }

        int memberIndex = memberIDs.IndexOf(remoteId);
        if (memberIndex < 0 || memberIndex >= progress.Length)
        {
            return;
        }

        int[] parse = new int[1];
        // Reads the first four bytes as an int in the machine's byte order, the same layout as the
        // int array moveProgress sends; any further bytes are ignored.
        System.Buffer.BlockCopy(data, 0, parse, 0, sizeof(int));

        if (parse[0] < 0 || parse[0] > totalLocks)
        {
            return;
        }

        progress[memberIndex] = parse[0];


        // Integer division: 3 of 8 locks gives 300 / 8 = 37%.
        GameManager.instance.onGameTip(PlayerManager.instance.GetMemberName(remoteId) + " is " + ((parse[0] * 100) / totalLocks)  + "% done");
        if (parse[0] >= totalLocks)
        {
            lost = true;
        }

        events.OnUpdate.Invoke();
    }

    public void Reset()
    {
        if (GameManager.instance && NetworkManager.instance.isChallenge)
        {
            Debug.LogWarning("Challenger Manager - ACTIVE");
            memberIDs = PlayerManager.instance.GetPlayers();
            progress = new int[memberIDs.Count];
            for (int i = 0; i < progress.Length; i++)
            {
                progress[i] = 0;
            }
            myProgress = 0;

            //watch all our locks and call the correct moveProgress function when done
            int currLockId = 1;
            _totalLocks = GameManager.instance.roomConfig.locksInHintOrder.Length;
            foreach (GameObject go in GameManager.instance.roomConfig.locksInHintOrder)
            {
                IUnlockable thislock = go.GetComponentInChildren<IUnlockable>();
                //run a loop here where we add a new actioneated function call for all lock indices
                int lockId = currLockId;
                thislock.addOnSolved(() =>
                {
                    this.moveProgress(lockId);
                });
                currLockId++;
            }
        }
    }

    public void moveProgress(int lockindex)
    {
        //expected consecutive moveProgress

        myProgress = Mathf.Max(lockindex, myProgress);

        progress[memberIDs.IndexOf(NetworkManager.instance.GetLocalId())] = myProgress;

        int[] progressData = new int[1];
        progressData[0] = myProgress;

        NetworkManager.instance.sendToAll(NetworkManager.instance.challengeNetID, progressData, false);
        events.OnUpdate.Invoke();
    }
    public int getBestPercentage()
    {
        int best = 0;
        for (int i = 0; i < memberIDs.Count; i++)
        {
            // The local player is skipped, so the result is the best among the other players.
            if (memberIDs[i] == NetworkManager.instance.GetLocalId())
            {
            }
            else if (progress[i] > best)
            {
                best = progress[i];
            }
        }

        // Converted to a percentage with integer division; 5 of 10 locks gives 50.
        best = (best * 100) / totalLocks;

        return best;
    }
}

/*
 * Carries kick commands and periodic local player data over NetworkManager target 1, the same
 * value as its p2pHeader. Each payload starts with a type: a ulong 0 for kicks and an int 1 for
 * player data, and Parse reads the first 4 bytes as that type. A coroutine started by
 * StartSendingData sends the local player's floats every sendRate seconds until StopSendingData.
 * LoadScene and LeaveLobby call StopSendingData before scene changes.
 */
using System;
using System.Collections;
using UnityEngine;

// P2P Updater class similar to the ChallengeManager, basically handles sending player data for scenes
// Ideally this is used for non gameplay networkObjects
public class P2PManager : Singleton<P2PManager>
{
    private int netID = 1;
    private bool sendMyDataBool;
    public float sendRate = 0.03f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SendKick(ulong playerId)
    {
        if (NetworkManager.S.IsLocalOwner())
        {
            // 16 bytes: a ulong 0, whose first 4 bytes read back as type 0, then the kicked
            // player's id at byte 8.
            byte[] message = new byte[sizeof(ulong) * 2]; // 0 denotes a kick, follow by the playerId of the kicked member
            ulong[] kickData = new ulong[2];
            kickData[0] = 0;
            kickData[1] = playerId;

            System.Buffer.BlockCopy(kickData, 0, message, 0, sizeof(ulong) * kickData.Length);

            NetworkManager.S.sendToAll(netID, message);
        }

    }

    public void Parse(ulong remoteId, byte[] data)
    {
        if (data == null || data.Length < sizeof(int))
        {
            return;
        }

        ulong ownerId = NetworkManager.S.GetOwner();
        int[] typeArr = new int[1];
        System.Buffer.BlockCopy(data, 0, typeArr, 0, sizeof(int));
        int type = typeArr[0];

        if (type == 0)
        {
            // Only a kick from the lobby owner with a full 16 bytes is honored, and only the
            // kicked client acts on it by leaving the lobby.
            if (ownerId == remoteId && data.Length >= sizeof(ulong) * 2)
            {
                ulong kickedId = BitConverter.ToUInt64(data, sizeof(ulong));

                if (kickedId == NetworkManager.S.GetLocalId())
                {
                    NetworkManager.S.LeaveLobby();
                }
            }
        }
        else if (type == 1)
        {
            playerWrapper player = PlayerManager.S.GetPlayer(remoteId);
            // Data from a sender with no player object is dropped.
            if (player == null)
            {
                return;
            }
            // The payload after the 4-byte type is read as floats; for example, 16 bytes give
            // (16-4)/4 = 3 floats.
            float[] playerData = new float[(data.Length-sizeof(int))/sizeof(float)];
            System.Buffer.BlockCopy(data, sizeof(int), playerData, 0, playerData.Length * sizeof(float));
            player.setData(playerData);
        }


    }

    public void StartSendingData()
    {
        // The coroutine's first line sets the flag and runs inside StartCoroutine, so a second
        // call before a stop does not start a second loop.
        if (!sendMyDataBool)
        {
            StartCoroutine("sendMyData");
        }
    }

    public void StopSendingData()
    {
        sendMyDataBool = false;
        StopCoroutine("sendMyData");
    }

    IEnumerator sendMyData()
    {
        sendMyDataBool = true;

        int[] head = new int[1]{ 1 };

        // The local player is looked up once and retried each tick while null. Restarting after
        // each scene load picks up the new object that ResetScene creates.
        playerWrapper localPlayer = PlayerManager.S.GetLocalPlayer();
       
        // Half a second passes before the first send, then one send goes out every sendRate
        // seconds (0.03 by default, about 33 per second).
        yield return new WaitForSeconds(0.5f);

        WaitForSeconds waitTime = new WaitForSeconds(sendRate);

        while (sendMyDataBool)
        {
            if (localPlayer != null)
            {
                float[] playerData = localPlayer.getData();
                byte[] message = new byte[playerData.Length * sizeof(float) + sizeof(int)];
                System.Buffer.BlockCopy(head, 0, message, 0, sizeof(int));
                System.Buffer.BlockCopy(playerData, 0, message, sizeof(int), playerData.Length * sizeof(float));

                NetworkManager.S.sendToAll(netID, message);
            }
            else
                localPlayer = PlayerManager.S.GetLocalPlayer();


            yield return waitTime;
        }
    }



}

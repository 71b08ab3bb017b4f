/*
 * Steam P2P hub for a lobby-based session. Each frame it drains incoming packets, strips the
 * 2-byte target header, and routes each packet: handshakes are dropped, player packets go to the
 * `playerWrapper` at the sender's member index, and anything else goes to the `networkObject`
 * registered at that index. `sendToAll` adds the same header and sends to every lobby member. It
 * keeps a `members` list that mirrors the lobby and a `players` list meant to line up with it
 * index for index. It also loads scenes, spawns the local and remote player objects, and runs a
 * coroutine that streams the local player's data at `sendRate`.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;
using System;

public class p2pNoLobbyManager : Singleton<p2pNoLobbyManager>{

    

    /// <summary>
    /// `members[i]` and `players[i]` describe the same peer; the routing in `sendUpdate` and
    /// `getPlayerByID` relies on this pairing.
    /// </summary>
    List<CSteamID> members;
    List<playerWrapper> players;


    public GameObject NoVRPrefab;
    public GameObject VRLocalPrefab;
    public GameObject VROtherPrefab;

    playerWrapper localPlayer;

    /// <summary>
    /// Headers 0 and 1 are checked before the object table in `sendUpdate`, so objects registered
    /// at those indexes never receive routed messages.
    /// </summary>
    public uint handshakeHeader = 0;
    public int tutorialScene = 1;
    public uint  playerHeader = 1;

    public networkObject[] connectedObjects;

    /// <summary>
    /// Each packet starts with a ushort target, 2 bytes.
    /// </summary>
    int headerSize = sizeof(ushort);

    /// <summary>
    /// At 0.02 seconds, the local player's data goes out about 50 times per second.
    /// </summary>
    public float sendRate = 0.02f;

    protected Callback<P2PSessionRequest_t> p2pSessionRequestCallback;
    protected Callback<P2PSessionConnectFail_t> p2pSessionConnectFailCallback;
    protected Callback<SocketStatusCallback_t> socketStatusCallback;

    bool gameRunning;
    bool loading;
    int currentScene;

    bool sendMyDataBool;

    private void Awake() {
        // Survives scene loads, so the member list and Steam callbacks persist across levels.
        DontDestroyOnLoad(gameObject);

        SceneManager.sceneLoaded += sceneLoaded;


        members = new List<CSteamID>();
        players = new List<playerWrapper>();
    }

    private void OnEnable() {
        // 65536 slots cover every ushort header value, so any received target fits the array.
        connectedObjects = new networkObject[65536];

        // The callback objects are kept in fields so that they stay registered with Steam.
        p2pSessionRequestCallback = Callback<P2PSessionRequest_t>.Create(OnP2PSessionRequest);
        p2pSessionConnectFailCallback = Callback<P2PSessionConnectFail_t>.Create(OnP2PSessionConenctFail);
        socketStatusCallback = Callback<SocketStatusCallback_t>.Create(OnSocketStatusCallback);
    }

    private void OnDisable() {
        foreach (CSteamID id in members) {
            SteamNetworking.CloseP2PSessionWithUser(id);
        }
    }


    // Update is called once per frame
    void Update() {
        uint pcbMsgSize;
        // Drains every packet available this frame before returning.
        while (SteamNetworking.IsP2PPacketAvailable(out pcbMsgSize)) {
            var buffer = new byte[pcbMsgSize];
            uint bytesRead;
            CSteamID remoteId;
            if (SteamNetworking.ReadP2PPacket(buffer, pcbMsgSize, out bytesRead, out remoteId)) {
                // Packets too short to hold the 2-byte header are skipped.
                if (buffer.Length < headerSize) {
                    continue;
                }
                // `BitConverter` reads the header in native byte order, matching
                // `BitConverter.GetBytes` in `sendToAll`.
                ushort target = BitConverter.ToUInt16(buffer, 0);
                byte[] tempBuffer = new byte[buffer.Length - headerSize];
                Buffer.BlockCopy(buffer, headerSize, tempBuffer, 0, tempBuffer.Length);
                sendUpdate(remoteId, target, tempBuffer);
            }
        }
    }

    void sendUpdate(CSteamID remoteid, uint target, byte[] bytes) {
        if (target == handshakeHeader) {//if its a handshake
            return;
        }
        else if (target == playerHeader) {//if its another player
            // Finds the sender's position in `members`; that same index picks the `playerWrapper`.
            int index = -1;
            for (int i = 0; i < members.Count; i++) {
                if (members[i].m_SteamID == remoteid.m_SteamID) {
                    index = i;
                    break;
                }
            }

            float[] data = new float[bytes.Length / 4];
            Buffer.BlockCopy(bytes, 0, data, 0, data.Length * 4);

            // During a scene load, player packets are dropped, because `players` was cleared and
            // has not been respawned yet.
            if (loading)
                return;

            if (index < 0 || index >= players.Count || players[index] == null) {
                Debug.LogError("Received " + target + " | " + bytes.Length + " for unknown player, game running: " + gameRunning);
                return;
            }

            players[index].setData(data);
        }
        else if (target < connectedObjects.Length && connectedObjects[target] != null) {
            connectedObjects[target].parse(remoteid.m_SteamID, bytes);
        }
        else {
            // Unknown targets are expected while loading, so the error is logged only outside a
            // load.
            if(!loading)
                Debug.LogError("P2P message Error: Did not understand target! (header is wrong?)");
        }
    }

    public void OnPlayerChange() {
        if (Singleton<lobbyNoLobbyServer>.instance.getInLobby() || Singleton<lobbyNoLobbyServer>.instance.getGameStarted()) {
            var lobbyMembers = Singleton<lobbyNoLobbyServer>.instance.getMembers();
            // Removes players whose Steam ID left the lobby, walking from the end so `RemoveAt`
            // does not shift unvisited entries. Example: 4 members and 3 in the lobby gives
            // `lostPlayers` 1, so the loop stops after the first missing member found from the
            // end.
            if (lobbyMembers.Count < members.Count) {
                int lostPlayers = members.Count - lobbyMembers.Count;
                for (int i = members.Count - 1; i >= 0; i--) {
                    if (!lobbyMembers.Contains(members[i])) {
                        Destroy(players[i]);
                        players.RemoveAt(i);
                        SteamNetworking.CloseP2PSessionWithUser(members[i]);
                        lostPlayers--;
                        if (lostPlayers <= 0)
                            break;
                    }
                }
            }
            else if(lobbyMembers.Count > members.Count && !Singleton<lobbyNoLobbyServer>.instance.getGameStarted()){//do not run when the game is running!
                // New lobby members are assumed to be appended after existing ones: it spawns for
                // `lobbyMembers[players.Count]` onward, which keeps the index pairing.
                for (int i = players.Count; i < lobbyMembers.Count; i++) {
                    spawnNetworkPlayer(lobbyMembers[i]);
                }
            }
            // The local list is replaced by the lobby's list even when counts match.
            members = lobbyMembers;
        }
    }


    public void sendToAll(uint target, string data, bool unreliable = false) {
        // Chars are sent as UTF-16, 2 bytes each. For example, "H" becomes 2 data bytes plus the
        // 2-byte header.
        char[] tempchars = data.ToCharArray();
        byte[] bytes = new byte[tempchars.Length * 2];
        Buffer.BlockCopy(tempchars, 0, bytes, 0, tempchars.Length*2);
        sendToAll(target, bytes, unreliable);
    }
    public void sendToAll(uint target, float[] data, bool unreliable = false) {
        // Floats and ints below each take 4 bytes in native order, matching the `/ 4` decoding on
        // the receiving side.
        byte[] bytes = new byte[data.Length * 4];
        Buffer.BlockCopy(data, 0, bytes, 0, data.Length * 4);
        sendToAll(target, bytes, unreliable);
    }
    public void sendToAll(uint target, int[] data, bool unreliable = false) {
        byte[] bytes = new byte[data.Length * 4];
        Buffer.BlockCopy(data, 0, bytes, 0, data.Length * 4);
        sendToAll(target, bytes, unreliable);
    }
    public void sendToAll(uint target, byte[] data, bool unreliable = false) {
        // Nothing is sent outside a lobby or started game.
        if (Singleton<lobbyNoLobbyServer>.instance.getInLobby() || Singleton<lobbyNoLobbyServer>.instance.getGameStarted()) {
            // Targets above 65535 wrap when cast to ushort.
            ushort tempShort = (ushort)target;

            byte[] tempBytes = BitConverter.GetBytes(tempShort);
            byte[] bytes = new byte[data.Length + tempBytes.Length];

            Buffer.BlockCopy(tempBytes, 0, bytes, 0, tempBytes.Length);
            Buffer.BlockCopy(data, 0, bytes, tempBytes.Length, data.Length);

            // If `members` is missing, it is created and filled from the lobby before sending.
            if (members == null) {
                members = new List<CSteamID>();
                OnPlayerChange();
            }


            // Every member in the list gets a packet, using reliable delivery unless `unreliable`
            // is set.
            foreach (var id in members) {
                if (!unreliable) {
                    SteamNetworking.SendP2PPacket(id, bytes, (uint)bytes.Length, EP2PSend.k_EP2PSendReliable);
                }
			    else {
				    SteamNetworking.SendP2PPacket(id, bytes, (uint)bytes.Length , EP2PSend.k_EP2PSendUnreliable);
			    }
            }
        }
    }

    

    /// <summary>
    /// The handshake packet is the first traffic to each member, which opens the Steam session;
    /// receivers accept it in `OnP2PSessionRequest` and drop its contents in `sendUpdate`.
    /// </summary>
    public void OnJoinLobbySendHandshakes() {
        OnPlayerChange();
        StartCoroutine("sendMyData");
        sendToAll(handshakeHeader, "H");
    }

    public void OnExitLobby() {
        // Clearing the flag ends the streaming loop even if `StopCoroutine` does not catch it.
        sendMyDataBool = false;
        StopCoroutine("sendMyData");
        foreach (var a in players) {
            Destroy(a);
        }
        foreach (CSteamID id in members) {
            SteamNetworking.CloseP2PSessionWithUser(id);
        }
        players.Clear();
        members.Clear();
        gameRunning = false;

        // Returns to scene 0 only when a level is loaded.
        if(currentScene != 0) {
            LoadScene();
        }
    }

    public void OnLobbyInfo() {
        // `gameRunning` stops repeated lobby updates from loading the level again. The level comes
        // from the lobby's "level" data, parsed as an integer.
        if (Singleton<lobbyNoLobbyServer>.instance.getGameStarted() && !gameRunning) {
            int level = Int32.Parse(SteamMatchmaking.GetLobbyData(Singleton<lobbyNoLobbyServer>.instance.getCurrLobby(), "level"));
            LoadScene(level);
            gameRunning = true;
        }
        else if (!Singleton<lobbyNoLobbyServer>.instance.getGameStarted() && currentScene != 0) {
            LoadScene();
        }
    }

    public void LoadScene(int level = 0) {
        currentScene = level;
        // Going back to scene 0 clears the local ready flag. Without a `lobbyNoLobbyServer`
        // instance, nothing is loaded at all.
        if (level == 0) {
            gameRunning = false;
            if (Singleton<lobbyNoLobbyServer>.instance) {
                if (Singleton<lobbyNoLobbyServer>.instance.getMyReady()) {
                    Singleton<lobbyNoLobbyServer>.instance.ToggleReady(true);
                }
            }
            else {
                return;
            }
        }
        // Clears `localPlayer` so `sceneLoaded` respawns everyone. The object table is replaced so
        // the new scene's objects register fresh. `members` is kept.
        localPlayer = null;
        players.Clear();
        connectedObjects = new networkObject[65536];
        sendMyDataBool = false;
        StopCoroutine("sendMyData");

        // Set to true until `sceneLoaded` clears it; in the meantime player packets are dropped
        // and unknown-target errors are hidden.
        loading = true;

        SceneManager.LoadSceneAsync(level);
    }

    void sceneLoaded(Scene scene, LoadSceneMode mode) {
        // Runs only once per `LoadScene`, because `LoadScene` clears `localPlayer`.
        if(localPlayer != null) {//if this is not the first scene we are loading
            return;
        }

        // In the tutorial scene only the local player is spawned. `loading` stays true, so remote
        // player packets keep being dropped there.
        if (currentScene == tutorialScene) {
            GameObject spawnPoint = GameObject.FindGameObjectWithTag("SpawnPoint");
            if(spawnPoint == null) {
                // Falls back to this manager's position when no SpawnPoint tag exists.
                spawnPoint = gameObject;
            }

            bool isVR = Singleton<lobbyNoLobbyServer>.instance.isVR;
            GameObject playerObject;

            if (isVR) {
                playerObject = Instantiate(VRLocalPrefab, spawnPoint.transform.position, spawnPoint.transform.rotation);
            }
            else {
                playerObject = Instantiate(NoVRPrefab, spawnPoint.transform.position, spawnPoint.transform.rotation);
                // Marks the non-VR player as local; remote non-VR players use the same prefab
                // without this flag.
                playerObject.GetComponent<FirstPersonController>().isLocalPlayer = true;
            }

            localPlayer = playerObject.AddComponent<playerWrapper>();
            localPlayer.construct(playerObject, isVR);

            return;
        }
        else {
            loading = false;
        }

        GameObject spawn = GameObject.FindGameObjectWithTag("SpawnPoint");
        if (spawn == null) {
            spawn = gameObject;
        }

        bool isLocalVR = Singleton<lobbyNoLobbyServer>.instance.isVR;
        GameObject localPlayerObject;
        if (isLocalVR) {
            localPlayerObject = Instantiate(VRLocalPrefab, spawn.transform.position, spawn.transform.rotation);
        }
        else {
            localPlayerObject = Instantiate(NoVRPrefab, spawn.transform.position, spawn.transform.rotation);
            localPlayerObject.GetComponent<FirstPersonController>().isLocalPlayer = true;
        }
        localPlayer = localPlayerObject.AddComponent<playerWrapper>();
        localPlayer.construct(localPlayerObject, isLocalVR);

        // Spawning in `members` order rebuilds `players` with the same indexes, which restores the
        // pairing.
        for (int i = 0; i < members.Count; i++) {
            spawnNetworkPlayer(members[i]);
        }

        // Starts streaming only if it is not already running and a lobby or game is active.
        if (!sendMyDataBool) {
            if (Singleton<lobbyNoLobbyServer>.instance.getInLobby() || Singleton<lobbyNoLobbyServer>.instance.getGameStarted()) {
                StartCoroutine("sendMyData");
            }
        }
    }

    System.Collections.IEnumerator sendMyData() {
        sendMyDataBool = true;
        // Waits one second before the first send.
        yield return new WaitForSeconds(1);
        WaitForSeconds waitTime = new WaitForSeconds(sendRate);

        while (sendMyDataBool) {
            if (localPlayer != null) {
                float[] allData = localPlayer.getData();
                // Sent reliably, since the `unreliable` parameter is left at false.
                sendToAll(playerHeader, allData);
            }
            
            yield return waitTime;//wait until sending again
        }
    }

    void spawnNetworkPlayer(CSteamID memberID) {
        var vrFlag = SteamMatchmaking.GetLobbyMemberData(Singleton<lobbyNoLobbyServer>.instance.getCurrLobby(), memberID, "isVR");
        // A member counts as VR only when their "isVR" lobby data equals "t".
        bool isVR = (vrFlag.CompareTo("t") == 0);
        // Unlike the local spawn, there is no fallback if no SpawnPoint is tagged.
        GameObject spawn = GameObject.FindGameObjectWithTag("SpawnPoint");

        GameObject playerObject;
        if (isVR) {
            playerObject = Instantiate(VROtherPrefab, spawn.transform.position, spawn.transform.rotation);
        }
        else {
            playerObject = Instantiate(NoVRPrefab, spawn.transform.position, spawn.transform.rotation);
        }
        playerWrapper wrapper = playerObject.AddComponent<playerWrapper>();
        wrapper.construct(playerObject, isVR, SteamFriends.GetFriendPersonaName(memberID));
        players.Add(wrapper);
    }

    public void connectObject(networkObject netObject, uint index) {
        // A clash is only logged; the new object still takes the slot.
        if(connectedObjects[index] != null) {
            Debug.LogError(index + " is being accessed by " + netObject.gameObject.name + " but is occupied by " + connectedObjects[index].gameObject.name);
        }
        connectedObjects[index] = netObject;
    }

    private void OnDestroy() {
        // Unsubscribes from scene loads before the base singleton teardown.
        SceneManager.sceneLoaded -= sceneLoaded;
        base.OnDestroy();
    }


    private void OnP2PSessionConenctFail(P2PSessionConnectFail_t result) {
        Debug.Log("[" + 1203 + " - P2PSessionConnectFail] - " + result.m_steamIDRemote + " -- " + result.m_eP2PSessionError);
    }
    private void OnSocketStatusCallback(SocketStatusCallback_t result) {
        Debug.Log("[" + 1201 + " - SocketStatusCallback] - " + result.m_hSocket + " -- " + result.m_hListenSocket + " -- " + result.m_steamIDRemote + " -- " + result.m_eSNetSocketState);
    }

    private void OnP2PSessionRequest(P2PSessionRequest_t request) {
	    var clientId = request.m_steamIDRemote;
        // Only accepts sessions from Steam IDs already in `members`.
        if (members.Contains(clientId)) {
	        SteamNetworking.AcceptP2PSessionWithUser(clientId);
        }
        else {
            Debug.LogError("P2P Error: Unexpected session request from " + SteamFriends.GetFriendPersonaName(clientId));
        }
    }

    public playerWrapper getPlayerByID(ulong steamid) {
        int index = -1;
        // Same index lookup as `sendUpdate`. It returns null when the ID is unknown or its player
        // has not been spawned yet.
        for (int i = 0; i < members.Count; i++) {
            if (members[i].m_SteamID == steamid) {
                index = i;
                break;
            }
        }

        if (index < 0 || index >= players.Count) {
            return null;
        }

        return players[index];
    }
}

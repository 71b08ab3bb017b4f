/*
 * Keeps one persistent lobby and messaging hub over a pluggable backend, adding a SteamworksSDK
 * component when none is set, and keeps game state in step with lobby data. Backend callbacks such
 * as LobbyDataUpdate drive the flow. They sync the PlayerManager roster, set inLobby on the first
 * update after a create or join, and make non-owners follow the owner's level and started flag
 * through LoadScene. sendToAll puts a 4-byte int target in front of each outgoing message.
 * ParseMessage strips it and routes the rest to P2PManager, ChallengeManager or a networkObject
 * registered through connectObject. LoadScene clears those registrations and sets loading, so
 * messages are dropped until sceneLoaded rebuilds the players.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;
using UnityEngine.SocialPlatforms;
using System;
using System.Linq;
using UnityEngine.Events;

/// <summary>
/// Plain data holder for one lobby as handed out by the backend's GetLobbies and GetLobbyByID;
/// level starts at 2 unless set.
/// </summary>
public class Lobby : ScriptableObject
{
    public string LobbyName;
    public ulong lobbyID;
    public int memberCount;
    public bool gameStarted;
    public bool isPrivate;
    public bool challengeMode;
    public int level = 2;
}

// This class will be responsible for handling and managing lobbies and all connections for them
public class NetworkManager : Singleton<NetworkManager>
{
    public bool isVR;
    public bool Oculus;
    private bool ChallengeMode;
    private bool InviteOnly;
    /// <summary>
    /// TimeOn and HintsOn start on, and ToggleTime and ToggleHints with forceoff put them back to
    /// this on state.
    /// </summary>
    private bool TimeOn = true;
    private bool HintsOn = true;
    private INetworkSDK backend;
    public int lobbySize = 6;

    // Update this value if number of message headers changes
    private int headerSize = 4;

    // Update the below values when adding new P2P message types
    private int p2pHeader = 1;
    /// <summary>
    /// Targets 1 to 3 are handled by name in ParseMessage; voiceHeader is also the connectedObjects
    /// slot where the voice object must register.
    /// </summary>
    private int voiceHeader = 2;
    private int challengeHeader = 3;
    /// <summary>
    /// Never assigned, so it holds the int default 0: handshakes go out with target 0, and
    /// ParseMessage drops any target 0 message.
    /// </summary>
    private int handshakeHeader;

    [HideInInspector]
    public networkObject[] connectedObjects;

    /// <summary>
    /// Set by LoadScene and cleared by sceneLoaded; ParseMessage drops every message while it is
    /// true.
    /// </summary>
    private bool loading;
    private bool inLobby;
    /// <summary>
    /// Marks a pending create, join or invite, so the next LobbyDataUpdate can act as the moment of
    /// joining.
    /// </summary>
    private bool requestedLobby;

    private int currentScene;

    public uint[] dlcIDsNoVR;
    public uint[] dlcIDsVR;
    /// <summary>
    /// Awake picks dlcIDs from the VR or non-VR table, and it is indexed by lobby level, so each
    /// table needs an entry at every selectable level index.
    /// </summary>
    [HideInInspector]
    public uint[] dlcIDs; 

    public bool _voice;

    [HideInInspector]
    public float heightAdjust;


    /// <summary>
    /// Seconds until a non-owner may flip ready again; Update counts it down and ToggleReady resets
    /// it to 1.
    /// </summary>
    private float readyDelay = 1;

    /// <summary>
    /// Local copy of the backend's started flag, compared with it in LobbyDataUpdate to catch start
    /// and stop transitions.
    /// </summary>
    bool gameStarted;

    [HideInInspector]
    public int tutorialScene = 1;

    public float voicechatdelay = 0.02f;

    public bool isChallenge
    {
        get
        {
            return backend.ChallengeMode;
        }
    }
    public bool hintsAllowed
    {
        get
        {
            return backend.HintsOn;
        }
    }
    public bool timeMode
    {
        get
        {
            return backend.TimeOn;
        }
    }

    public int challengeNetID
    {
        get
        {
            return challengeHeader;
        }
    }

    public int currScene
    {
        get
        {
            return currentScene;
        }
    }

    [Serializable]
    public class Events
    {
        public UnityEvent OnLobbyListInfo;
        public UnityEvent OnLobbyInfo;
        public UnityEvent OnPlayerChange;
        public UnityEvent OnJoinLobby;
        public UnityEvent OnExitLobby;
    }

    public Events myEvents;

    private void Awake()
    {
        // Make the game object persistant
        DontDestroyOnLoad(this.gameObject);

        SceneManager.sceneLoaded += sceneLoaded;

        // Determine operation mode, it could be detected at runtime or changed through
        // the debug startup option arguments
        string[] args = System.Environment.GetCommandLineArgs();
        // -inVR sets VR, -inVROculus sets VR and Oculus, -Viveport is skipped, and any other
        // argument is ignored.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i].CompareTo("-Viveport") == 0)
            {
                continue;
            }
            else if (args[i].CompareTo("-inVR") == 0)
            {
                isVR = true;
            }
            else if (args[i].CompareTo("-inVROculus") == 0)
            {
                isVR = true;
                Oculus = true;
            }
        }

        // toggleVoice runs once here and again for non-VR, so VR sessions end with the inspector
        // value inverted and non-VR ones with it unchanged. For example, false in the inspector
        // gives true in VR and false otherwise.
        toggleVoice();

        dlcIDs = dlcIDsVR;

        // Outside VR, SteamVR and XR are shut down, the frame rate is capped at 60 and the non-VR
        // DLC table is used.
        if (!isVR )
        {

            toggleVoice();
            SteamVR.SafeDispose();
            XRSettings.enabled = false;

            Application.targetFrameRate = 60;
            dlcIDs = dlcIDsNoVR; 
        }

        // A backend already set is kept; otherwise the Steamworks one is added here, before Start
        // calls Init on it.
        if (backend == null)
        {
            backend = this.gameObject.AddComponent<SteamworksSDK>();
        }
    }

    void OnEnable()
    {
        // One slot for every ushort value, 65536 in all, so any 16-bit target fits; LoadScene
        // replaces the array the same way.
        connectedObjects = new networkObject[ushort.MaxValue+1];
    }

    // Start is called before the first frame update
    void Start()
    {
        
        backend.Init();

    }

    // Update is called once per frame
    void Update()
    {
        readyDelay -= Time.deltaTime;
    }

    public void CreateLobby()
    {
        // The name is the local player's name plus "'s game"; requestedLobby lets the next data
        // update finish the join.
        string lobbyName = backend.LocalName + "'s game";
        requestedLobby = true;
        backend.CreateLobby(lobbyName);
    }

    public void JoinLobby(ulong lobbyId, bool isInvited = false)
    {
        requestedLobby = true;
        backend.JoinLobby(lobbyId,isInvited);
    }

    /// <summary>
    /// Tells the backend, stops the send loop, drops every remote player and returns to scene 0,
    /// with no scene load if already there.
    /// </summary>
    public void LeaveLobby()
    {
        backend.LeaveLobby();
       
        inLobby = false;
        RefreshList();
        P2PManager.S.StopSendingData();

        PlayerManager.S.RemoveAllPlayers();

        if (currentScene != 0)
        {
            LoadScene(0);
        }
    }

    public void RefreshList()
    {
        backend.RequestList();
    }

    /// <summary>
    /// forceoff makes the lobby public and any other call flips privacy; the local flag is pushed
    /// to the backend each time.
    /// </summary>
    public void TogglePrivacy(bool forceoff = false)
    {
        if (forceoff)
        {
            InviteOnly = false;
        }
        else
        {
            InviteOnly = !InviteOnly;
        }

        backend.LobbyPrivacy = InviteOnly;
    }

    public void ToggleChallengeMode()
    {
        ChallengeMode = !ChallengeMode;

        backend.ChallengeMode = ChallengeMode;
    }

    /// <summary>
    /// forceoff sets hints on, the default that LoadScene(0) restores for the owner; ToggleTime
    /// below follows the same pattern.
    /// </summary>
    public void ToggleHints(bool forceoff = false)
    {
        if (forceoff)
        {
            HintsOn = true;
        }
        else
        {
            HintsOn = !HintsOn;
        }

        backend.HintsOn = HintsOn;
    }

    public void ToggleTime(bool forceoff = false)
    {
        if (forceoff)
        {
            TimeOn = true;
        }
        else
        {
            TimeOn = !TimeOn;
        }


        backend.TimeOn = TimeOn;
    }

    public int hintsUsed
    {
        get
        {
            return backend.HintsUsed;
        }
        set
        {
            backend.HintsUsed = value;
        }
    }

    public float timeLeft
    {
        get
        {
            return backend.TimeLeft;
        }
        set
        {
            backend.TimeLeft = value;
        }

    }

    /// <summary>
    /// Only the owner can change the level, and only before the game starts; any other call does
    /// nothing.
    /// </summary>
    public void SetLevel(int level)
    {
        if (IsLocalOwner() && !gameStarted)
        {
            backend.LobbyLevel = level;
        }
    }

    public void LobbyCreationFailure()
    {
    }

    /// <summary>
    /// Sets the room from the lobby level and starts the periodic player-data sends.
    /// </summary>
    public void LobbyJoinSuccess() // Call any sort of loading screen stuff
    {
        // First room should only be room so set room to it
        RoomSelector.S.SetRoom(GetLevel());
        P2PManager.S.StartSendingData();
    }

    public void LobbyJoinFailure() // Call cannot join lobby event on UI
    {
        Debug.LogError("Was unable to join lobby");
    }

    public void LobbyListUpdate()
    {
        myEvents.OnLobbyListInfo.Invoke();
    }

    public void LobbyDataUpdate() // Lobby data changed, call any relevant logic, such as update player IDs 
    {
        // True only on the first data update after CreateLobby, JoinLobby or
        // requestedLobbyByInvite, so inLobby is set and handshakes go out once per join.
        if (requestedLobby)
        {
            inLobby = true;
            OnJoinLobbySendHandshakes();
            requestedLobby = false;
        }

        // Make sure we are in the correct room
        if (RoomSelector.S && !IsLocalOwner())
        {
            
            // Non-owners follow the owner's level, since the owner sets it directly; the
            // RoomSelector.S check skips scenes that have none.
            RoomSelector.S.SetRoom(GetLevel());
        }
      
        List<ulong> incIds = backend.GetMembers();

        // Add new members and set ready status and name, VR here
        foreach (ulong memberId in incIds)
        {
            // New members are added once, then name, ready and VR state are refreshed for every
            // member, new or old.
            if (!PlayerManager.S.ExistsPlayer(memberId))
            {
                bool isVR = backend.GetMemberVRState(memberId);
                string name = backend.GetMemberName(memberId);
                PlayerManager.S.AddPlayer(memberId, name, isVR);
            }
         
            PlayerManager.S.SetName(memberId, backend.GetMemberName(memberId));
            PlayerManager.S.SetPlayerReady(memberId, backend.GetMemberReady(memberId));
            PlayerManager.S.SetVR(memberId, backend.GetMemberVRState(memberId));

        }

        // GetPlayers returns a copy, so RemovePlayer can shrink the roster while this loop walks
        // it.
        List<ulong>localIds = PlayerManager.S.GetPlayers();

        foreach (ulong memberId in localIds)
        {
            if (!incIds.Contains(memberId))
            {
                PlayerManager.S.RemovePlayer(memberId);
            }
        }

        // Non-owners, check if the owner has changed the level (scene)
        if (inLobby && !IsLocalOwner())
        {
            // Start and stop are caught as edges between the backend flag and the local copy, so
            // each transition loads a scene once. Owning the level in either the VR or the non-VR
            // DLC table is enough to load it.
            if (backend.GameStarted  && !gameStarted)
            {
                gameStarted = true;
                if (backend.OwnsDLC(dlcIDs[GetLevel()]) || backend.OwnsDLC(dlcIDsVR[GetLevel()]))
                {
                    LoadScene(GetLevel());
                }
                else
                {
                    backend.OwnsDLC(dlcIDs[GetLevel()],true);// give prompt
                }
            }
            else if(!backend.GameStarted && gameStarted)
            {
                gameStarted = false;
                LoadScene(0); // Go back to lobby scene
            }
        }
        myEvents.OnLobbyInfo.Invoke();

    }

    /// <summary>
    /// Wire format is a 4-byte int target followed by the payload, and messages under 4 bytes are
    /// dropped. For example, a 12-byte message whose first 4 bytes decode to 1 passes its last 8
    /// bytes to P2PManager.
    /// </summary>
    public void ParseMessage(ulong remoteId, byte[] data)
    {
        if (data == null || data.Length < headerSize)
        {
            return;
        }

        byte[] messageData = new byte[data.Length - headerSize];
        System.Buffer.BlockCopy(data, headerSize, messageData, 0, messageData.Length);

        // BitConverter reads in machine byte order, matching the GetBytes call in sendToAll.
        int target = BitConverter.ToInt32(data, 0);

        // Make sure we aren't loading a scene, if so then we ignore the message
        if (loading) {
            return;
        }

        if (target == handshakeHeader)
        {
            return;
        }
        else if (target == p2pHeader)
        {
            Singleton<P2PManager>.instance.Parse(remoteId, messageData);
        }
        else if (target == voiceHeader)
        {
            // Voice data goes to the object registered at slot voiceHeader (2) and is handled even
            // in challenge mode.
            connectedObjects[voiceHeader].parse(remoteId, messageData);
        }
        else if(target == challengeHeader)
        {
            Singleton<ChallengeManager>.instance.Parse(remoteId, messageData);
        }
        else if (target >= 0 && target < connectedObjects.Length && connectedObjects[target] != null && !isChallenge)
        {
            // Any other target reaches its registered networkObject only outside challenge mode;
            // unregistered, out-of-range or challenge-mode targets fall to the else branch.
            connectedObjects[target].parse(remoteId, messageData);
        }
        else
        { // Should only occur if the recieving client is currently loading a level so its networked objects haven't been sent yet
            // The error is logged only while challenge mode is off locally.
            if(!ChallengeMode)
            Debug.LogError("P2P message Error: Did not understand target! (header is wrong?)");
        }
        
    }

    public void LoadScene(int level = 0)
    {
        // Level 0 is the lobby scene: returning there clears the started flag, forces ready off
        // and lets the owner restore hints and time to on.
        currentScene = level;

        if (level == 0)
        {
            backend.SetGameStarted(false);
            gameStarted = false;
            ToggleReady(true);

            // return to default settings
            if (IsLocalOwner())
            {
                ToggleHints(true);
                ToggleTime(true);
            }
        }
        // Registrations belong to the old scene, so they are cleared before the load, and new
        // objects register again through connectObject.
        connectedObjects = new networkObject[ushort.MaxValue+1];

        
        // Messages are ignored and player sends stopped until sceneLoaded fires; ResetScene then
        // restarts sending if still in a lobby.
        loading = true;
        P2PManager.S.StopSendingData();
        SceneManager.LoadSceneAsync(level);
       
    }

    void sceneLoaded(Scene scene, LoadSceneMode mode)
    {
        loading = false;
       
        PlayerManager.S.ResetScene();
    }

    /// <summary>
    /// Indexes at or past the array length are ignored. An occupied slot logs both object names and
    /// is then overwritten.
    /// </summary>
    public void connectObject(networkObject netObject, int index)
    {
        if (index < connectedObjects.Length) {
            if (connectedObjects[index] != null) {
                Debug.LogError(index + " is being accessed by " + netObject.gameObject.name + " but is occupied by " + connectedObjects[index].gameObject.name);
            }
            connectedObjects[index] = netObject;
        }
    }
    /// Message Convenience Functions
    // Since we know our data size and such, we can do these functions neatly and sequentially through a byte array
    public void sendToAll(int target, byte[] data, bool unreliable = false)
    {
        // Sends only while in a lobby or a started game. For example, target 5 with 8 bytes of
        // data yields a 12-byte message, target first, sent to each member the backend lists.
        if (GetInLobby() || backend.GameStarted)
        {
            byte[] targetBytes = BitConverter.GetBytes(target);
            byte[] message = new byte[data.Length + targetBytes.Length];

            System.Buffer.BlockCopy(targetBytes, 0, message, 0, targetBytes.Length);
            System.Buffer.BlockCopy(data, 0, message, targetBytes.Length, data.Length);


            List<ulong> members = backend.GetMembers();

            foreach (ulong aMember in members)
            {
                backend.sendData(aMember, message, unreliable);
            }
        }
    }

    public void sendToAll(int target, string data, bool unreliable = false)
    {
        // Chars are copied raw at 2 bytes each (UTF-16), so "H" becomes a 2-byte payload and a
        // 6-byte message.
        char[] charValue = data.ToCharArray();
        byte[] input = new byte[charValue.Length * sizeof(char)];
        System.Buffer.BlockCopy(charValue, 0, input, 0, charValue.Length * sizeof(char));
        sendToAll(target, input, unreliable);
    }
    public void sendToAll(int target, float[] data, bool unreliable = false)
    {
        // Floats, and ints in the next overload, are copied raw at 4 bytes each, so 3 values make
        // a 12-byte payload.
        byte[] input = new byte[data.Length * sizeof(float)];
        System.Buffer.BlockCopy(data, 0, input, 0, data.Length * sizeof(float));
        sendToAll(target, input, unreliable);
    }
    public void sendToAll(int target, int[] data, bool unreliable = false)
    {
        byte[] input = new byte[data.Length * sizeof(int)];
        System.Buffer.BlockCopy(data, 0, input, 0, data.Length * sizeof(int));
        sendToAll(target, input, unreliable);
    }

    void OnDestroy()
    {
        // Unsubscribes from sceneLoaded before the base OnDestroy runs.
        SceneManager.sceneLoaded -= sceneLoaded;
        base.OnDestroy();
    }

    public bool GetInLobby()
    {
        return inLobby;
    }

    bool checkAllReady()
    {



        // For the owner only the owner's own ready flag counts. For others every member must be
        // ready, and an empty member list counts as all ready.
        if (backend.IsLocalOwner)
        {

            return backend.MyReady;

        }
        List<ulong> members = backend.GetMembers();
        foreach (ulong aMember in members)
        {
            if (!backend.GetMemberReady(aMember))
            {
                return false;
            }
        }

        return true;
    }

    public void ToggleReady(bool forceoff = false)
    {
        // forceoff clears ready with no checks. Otherwise a level must be set (-1 means none) and
        // its DLC owned in either table; the owner then starts the game, while others flip ready
        // at most once per second.
        if (forceoff)
        {
            backend.SetReady(false);
        }
        else
        {
            if (GetLevel() > -1)
            {
                if (backend.OwnsDLC(dlcIDs[GetLevel()]) || backend.OwnsDLC(dlcIDsVR[GetLevel()]))
                {
                    if (backend.IsLocalOwner)
                    {
                        SetGameStarted(true);
                    }
                    else
                    {
                        if (readyDelay <= 0)
                        {
                            readyDelay = 1;
                            backend.SetReady(!backend.MyReady);
                            myEvents.OnLobbyInfo.Invoke(); // This is needed because the steam callbacks are inconsistent here, 
                        }
                    }
                }
                else
                {
                    backend.OwnsDLC(dlcIDs[GetLevel()], true);
                }
            }
            else
            {
                Debug.Log("Please select a level");
            }
        }
    }

    public int GetLevel()
    {
        return backend.LobbyLevel;
    }

    public void SetGameStarted(bool toSet)
    {

        // Publishes the flag first, then loads the level when starting (if its DLC is owned) or
        // the lobby scene when stopping. Non-owners reach the same loads through LobbyDataUpdate.
        backend.SetGameStarted(toSet);
        if (toSet)
        {
            if (backend.OwnsDLC(dlcIDs[GetLevel()]) || backend.OwnsDLC(dlcIDsVR[GetLevel()]))
            {
                LoadScene(GetLevel());
            }
            else
            {
                backend.OwnsDLC(dlcIDs[GetLevel()], true);// give prompt
            }
        }
        else
        {
            LoadScene(0);
        }
       
        
    }

    public void Kick(ulong memberId)
    {
        // P2PManager sends the kick, and the kicked client leaves on its own when it parses it.
        if (IsLocalOwner())
        {
            P2PManager.S.SendKick(memberId);
        }
    }

    public void OnJoinLobbySendHandshakes()
    {
        // Sent once per join from LobbyDataUpdate; receivers drop it in ParseMessage because it
        // matches handshakeHeader.
        sendToAll(handshakeHeader, "H", false);
    }

    public ulong GetOwner()
    {
        return backend.LobbyOwner;
    }

    public bool IsLocalOwner()
    {
        return backend.IsLocalOwner;
    }

    public ulong GetLocalId()
    {
        return backend.LocalId;
    }

    public List<Lobby> GetLobbies()
    {
        return backend.GetLobbies();
    }

    public Lobby GetLobbyByID(ulong lobbyID)
    {
        return backend.GetLobbyByID(lobbyID);
    }

    public void ActivateInviteOverlay()
    {
        backend.ActivateInviteOverlay();
    }

    public string GetMemberName(ulong member)
    {
        return backend.GetMemberName(member);
    }

    public void toggleVoice()
    {
        // Flips _voice; Awake relies on calling it once or twice.
        if (_voice == true) { _voice = false; }
        else { _voice = true; }
    }

    public bool voice
    {
        get { return _voice; }
    }

    public int GetMemberCount()
    {
        return backend.GetMembers().Count;
    }

    public void requestedLobbyByInvite()
    {
        // Marks an invite-driven join as pending, so the next LobbyDataUpdate finishes it as it
        // would after JoinLobby.
        requestedLobby = true;
    }
}

/*
 * Drives Steam lobby matchmaking from a singleton that survives scene loads: listing, creating,
 * joining, leaving, kicking, and a ready check before the game starts. Awake reads launch
 * arguments and starts the Steam API, Start registers callbacks, and Update pumps them. Every
 * result therefore lands asynchronously in a handler that updates local flags and fires a
 * UnityEvent in myEvents. Shared state is kept as lobby data (name, gameStarted, level,
 * inviteOnly) and member data (ready, allHandshakes, isVR), mostly as "t" or "f".
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using System;
using UnityEngine.XR;

public class lobbyNoLobbyServer : Singleton<lobbyNoLobbyServer> {

    [Serializable]
    public class Events {
        public UnityEngine.Events.UnityEvent OnGetLobbyList;
        public UnityEngine.Events.UnityEvent OnLobbyListInfo;
        public UnityEngine.Events.UnityEvent OnLobbyInfo;
        public UnityEngine.Events.UnityEvent OnPlayerChange;
        public UnityEngine.Events.UnityEvent OnJoinLobby;
        public UnityEngine.Events.UnityEvent OnExitLobby;
    }

    public Events myEvents;

    protected Callback<LobbyCreated_t> Callback_lobbyCreated;
    protected Callback<LobbyMatchList_t> Callback_lobbyList;
    protected Callback<LobbyEnter_t> Callback_lobbyEnter;
    protected Callback<LobbyDataUpdate_t> Callback_lobbyInfo;
    protected Callback<LobbyKicked_t> Callback_lobbyKicked;
    protected Callback<LobbyChatUpdate_t> Callback_LobbyChatUpdate;
    protected Callback<LobbyChatMsg_t> Callback_LobbyChatMsg;
    protected Callback<GameLobbyJoinRequested_t> Callback_JoinRequested;    

    LobbyDataUpdate_t latestDataUpdate;

    /// <summary>
    /// CreateLobby and JoinLobby set this when they send a request, and the created or entered
    /// callback clears it. While it is set, neither method starts another request.
    /// </summary>
    bool steamWorking;
    int lobbyCount;

    public int lobbySize = 4;

    public bool isVR;
    public bool Oculus;

    string lobbyName;
    bool invOnly;

    bool myReady;
    bool inLobby;

    [HideInInspector]
    public float heightAdjust;
    
    float startTimerMax = 1f;

    bool myVoice;

    public bool gameStarted;

    /// <summary>
    /// Steam IDs of lobby members, this user included; loadMembers rebuilds the list on entry and
    /// OnChatUpdate patches it.
    /// </summary>
    List<ulong> members;
    bool invitedToLobby;
    ulong[] inviteID = new ulong[1];

    public float voicechatdelay = 0.02f;
    /// <summary>
    /// Counts down every frame in Update. A non-owner may flip ready only when it is at or below
    /// zero, after which it resets to one second.
    /// </summary>
    float readyDelay = 1f;

    CSteamID currentLobby = CSteamID.Nil;
    void Awake() {
        DontDestroyOnLoad(gameObject);
        // Scans the launch arguments: -inVR enables VR, and -inVROculus also sets Oculus.
        // +connect_lobby takes the next argument as a lobby ID, so "+connect_lobby 109775" stores
        // 109775, and a non-numeric value leaves 0.
        string[] argv = Environment.GetCommandLineArgs();
        for(int a =0; a < argv.Length; a++){
            if(argv[a].CompareTo("-inVR") == 0){
                isVR = true;
            } else if (argv[a].CompareTo("-inVROculus") == 0){
                isVR = true;
                Oculus = true;
            } else if (argv[a].CompareTo("+connect_lobby") == 0){
                invitedToLobby = true;
                if(a + 1 < argv.Length) {
                    ulong.TryParse(argv[a+1], out inviteID[0]);
                }
            }
        }
        if(!isVR) {
            SteamVR.SafeDispose();
            XRSettings.enabled = false;   
        }
        // If the Steam API cannot start, the platform is asked to relaunch the app under a fixed
        // app ID, and this instance quits.
        if(!SteamAPI.Init()) {
            SteamAPI.RestartAppIfNecessary(new AppId_t(850450));
            Application.Quit();
        }
    }

    void OnApplicationQuit() {
        if(getInLobby()) {
            if(getVoice()) {
                SteamUser.StopVoiceRecording();
            }
            LeaveLobby();
        }
    }

    void Start() {
        members = new List<ulong>();
        // Callbacks must exist before the join request below, and they fire only when Update calls
        // RunCallbacks.
        Callback_lobbyCreated = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
        Callback_lobbyList = Callback<LobbyMatchList_t>.Create(OnGetLobbiesList);
        Callback_lobbyEnter = Callback<LobbyEnter_t>.Create(OnLobbyEntered);
        Callback_lobbyInfo = Callback<LobbyDataUpdate_t>.Create(OnGetLobbyInfo);
        Callback_lobbyKicked = Callback<LobbyKicked_t>.Create(OnLobbyKicked);
        Callback_LobbyChatUpdate = Callback<LobbyChatUpdate_t>.Create(OnChatUpdate);
        Callback_LobbyChatMsg = Callback<LobbyChatMsg_t>.Create(OnChatMsg);
        Callback_JoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnJoinRequested);

        // A launch invite joins with haveInv true, which skips the invite-only check. Otherwise
        // the tutorial check runs instead.
        if(invitedToLobby) {
            invitedToLobby = false;
            JoinLobby((CSteamID) inviteID[0], true);
        } else {
            Singleton<tutorialForcer>.instance.tutorialCheck();
        }
    }

    void Update() {
        SteamAPI.RunCallbacks();
        readyDelay -= Time.deltaTime;
    }

    /// <summary>
    /// Outside a lobby, every data update counts as list info. Inside one, only updates for the
    /// current lobby are reported, and the rest are dropped.
    /// </summary>
    void OnGetLobbyInfo(LobbyDataUpdate_t result) {
        latestDataUpdate = result;
        if(!inLobby) {
            myEvents.OnLobbyListInfo.Invoke();
        } else if (result.m_ulSteamIDLobby == currentLobby.m_SteamID) {
            myEvents.OnLobbyInfo.Invoke();
        }
    }

    /// <summary>
    /// Owner-only: starts the game unless some other member's ready value is exactly "f", so any
    /// other value counts as ready. The owner itself is never checked, because getMembers excludes
    /// this user. With no other members, the game starts at once.
    /// </summary>
    void checkReady() {
        if(inLobby && isOwner() && !getGameStarted()) {
            bool allReady = true;
            List<CSteamID> numberList = getMembers();
            for(int i=0; i < numberList.Count; i++) {
                if(SteamMatchmaking.GetLobbyMemberData(currentLobby, numberList[i], "ready").CompareTo("f") == 0) {
                    allReady = false;
                    break;
                }
            }
            if(allReady) {
                setGameStarted(true);
            }
        }
    }

    /// <summary>
    /// Runs when the CreateLobby request completes, and writes the initial lobby data as owner. A
    /// null name becomes the persona name plus "'s game".
    /// </summary>
    void OnLobbyCreated(LobbyCreated_t result) {
        steamWorking = false;
        if(result.m_eResult == EResult.k_EResultOK) {
            string currname = SteamFriends.GetPersonaName();
            CSteamID lobbyId = new CSteamID(result.m_ulSteamIDLobby);
            if(lobbyName == null){
               lobbyName =  currname + "'s game";
            }
            SteamMatchmaking.SetLobbyData(lobbyId, "name", lobbyName);
            gameStarted = false;
            SteamMatchmaking.SetLobbyData(lobbyId, "gameStarted", "f");
            SteamMatchmaking.SetLobbyData(lobbyId, "level", "2");
            // The lobby is always created public, so invite-only is just this flag, which
            // JoinLobby checks when there is no invite.
            if(invOnly) {
                SteamMatchmaking.SetLobbyData(lobbyId, "inviteOnly", "t");
            } else {
                SteamMatchmaking.SetLobbyData(lobbyId, "inviteOnly", "f");
            }
        } else {
            Debug.LogError("Lobby created -- failure ..." + result.m_eResult.ToString());
        }
    }

    void OnLobbyEntered(LobbyEnter_t result) {
        steamWorking = false;
        // A response of 1 means success. This user's member data starts as not ready with no
        // handshakes, plus the VR flag. If the game has already started, the user leaves right
        // after OnJoinLobby fires.
        if(result.m_EChatRoomEnterResponse == 1) {
            currentLobby = new CSteamID(result.m_ulSteamIDLobby);
            inLobby = true;
            SteamMatchmaking.SetLobbyMemberData(currentLobby, "ready", "f");
            SteamMatchmaking.SetLobbyMemberData(currentLobby, "allHandshakes", "f");
            if(isVR) {
                SteamMatchmaking.SetLobbyMemberData(currentLobby, "isVR", "t");
            } else {
                SteamMatchmaking.SetLobbyMemberData(currentLobby, "isVR", "f");
            }
            loadMembers();
            myEvents.OnJoinLobby.Invoke();
            if(SteamMatchmaking.GetLobbyData(currentLobby, "gameStarted").CompareTo("t") == 0) {
                LeaveLobby();
            }
        } else {
            Debug.LogError("Failed to join lobby.");
            RequestList();
        }
    }

    void OnChatUpdate(LobbyChatUpdate_t result) {
        SteamMatchmaking.RequestLobbyData(currentLobby);
        // 1 means a user entered; any other state change (left, disconnected, kicked, banned) means the user is gone.
        if(result.m_rgfChatMemberStateChange == 1 && !members.Contains(result.m_ulSteamIDUserChanged)) {
            members.Add(result.m_ulSteamIDUserChanged);
        } else if(result.m_rgfChatMemberStateChange != 1 && members.Contains(result.m_ulSteamIDUserChanged)) {
            members.Remove(result.m_ulSteamIDUserChanged);
        } else {
            Debug.LogWarning("Chat Update " + result.m_rgfChatMemberStateChange + " was not understood");
        }
        // Any membership change forces this player's ready flag off, so ready must be confirmed
        // again for the new roster.
        if(Singleton<lobbyNoLobbyServer>.instance.getMyReady()) {
            Singleton<lobbyNoLobbyServer>.instance.ToggleReady(true);
        }
        myEvents.OnPlayerChange.Invoke();
    }

    void OnLobbyKicked(LobbyKicked_t result) {
        LeaveLobby();
    }

    /// <summary>
    /// A kick is a lobby chat message carrying the target's 64-bit ID as 8 raw bytes, and the
    /// target acts on it in OnChatMsg by leaving. Only the owner can send it, and never about
    /// itself.
    /// </summary>
    public void KickPlayer(CSteamID toKick) {
        if(inLobby && isOwner()) {
            byte[] buffer = new byte[8];
            ulong[] targetId = new ulong[1];
            targetId[0] = toKick.m_SteamID;
            if(toKick != SteamUser.GetSteamID()) {
                Buffer.BlockCopy(targetId, 0, buffer, 0, buffer.Length);
                SteamMatchmaking.SendLobbyChatMsg(currentLobby, buffer, buffer.Length);
            }
        }
    }
    /// <summary>
    /// Only messages from the current owner are read. The first 8 bytes are turned back into an ID,
    /// and if it matches this user, the user leaves.
    /// </summary>
    void OnChatMsg(LobbyChatMsg_t result) {
        EChatEntryType entryType = new EChatEntryType();
        CSteamID idDontCare = new CSteamID();
        if(SteamMatchmaking.GetLobbyOwner(currentLobby).m_SteamID == result.m_ulSteamIDUser) {
            byte[] buffer = new byte[100];
            SteamMatchmaking.GetLobbyChatEntry(currentLobby, (int)result.m_iChatID, out idDontCare, buffer, buffer.Length, out entryType);
            ulong[] targetId = new ulong[1];
            Buffer.BlockCopy(buffer, 0, targetId, 0, 8);
            if(targetId[0] == SteamUser.GetSteamID().m_SteamID) {
                LeaveLobby();
            }
        }
    }

  /// <summary>
  /// Clears ready, resets local state and fires OnExitLobby only when in a lobby. It always
  /// requests a fresh lobby list, even when not in a lobby.
  /// </summary>
  public void LeaveLobby() {
        if(inLobby) {
            SteamMatchmaking.SetLobbyMemberData(currentLobby, "ready", "f");
            SteamMatchmaking.LeaveLobby(currentLobby);
            currentLobby = CSteamID.Nil;
            inLobby = false;
            gameStarted = false;
            myEvents.OnExitLobby.Invoke();
        }
        RequestList();
    }

    public void RequestList () {
        SteamMatchmaking.RequestLobbyList();
    }

    /// <summary>
    /// Only sends the request; the name and invite-only choice are kept for OnLobbyCreated to
    /// apply.
    /// </summary>
    public void CreateLobby(string name = null, bool inviteOnly = false) {
        if(!inLobby && !steamWorking) {
            SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, lobbySize);
            invOnly = inviteOnly;
            steamWorking = true;
            lobbyName = name;
        } else {
            Debug.LogError("Already in Lobby");
        }
    }

    /// <summary>
    /// Leaves any current lobby first. Without an invite, lobbies flagged invite-only are skipped.
    /// Lobbies whose game has started are never joined, and in that case steamWorking stays clear.
    /// </summary>
    public void JoinLobby(CSteamID lobbyID, bool haveInv = false) {    
        string inviteOnly;
        if(!steamWorking) {
            if(inLobby) {
                LeaveLobby();
            }
            inviteOnly = SteamMatchmaking.GetLobbyData(lobbyID, "inviteOnly");
            if((!haveInv) && (inviteOnly.CompareTo("t") == 0)) {
                return;
            } else {
                if(SteamMatchmaking.GetLobbyData(lobbyID, "gameStarted").CompareTo("t") != 0) {
                    SteamMatchmaking.JoinLobby(lobbyID);
                    steamWorking = true;
                }
            }
        }
    }

    /// <summary>
    /// forceoff clears ready unconditionally, even outside a lobby. Otherwise the owner never
    /// toggles its own flag and instead tries checkReady. Other players flip ready at most once per
    /// second: of two calls 0.3 s apart, only the first flips and the second is ignored.
    /// </summary>
    public void ToggleReady(bool forceoff = false) {
        if(forceoff) {
            myReady = false;
            SteamMatchmaking.SetLobbyMemberData(currentLobby, "ready", "f");
        } else if(inLobby && !getGameStarted()) {
            if(isOwner()) {
                checkReady();
            } else {
                if(readyDelay <= 0) {
                    readyDelay = 1f;
                    if(myReady) {
                        SteamMatchmaking.SetLobbyMemberData(currentLobby, "ready", "f");
                        myReady = false;
                    } else {
                        SteamMatchmaking.SetLobbyMemberData(currentLobby, "ready", "t");
                        myReady = true;
                    }
                } else {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Only the owner writes gameStarted, both to lobby data and to the local field. Calls from
    /// anyone else, or from outside a lobby, do nothing.
    /// </summary>
    public void setGameStarted(bool toSet = false) {
        if(inLobby) {
            if(isOwner()) {
                if(!toSet) {
                    SteamMatchmaking.SetLobbyData(currentLobby, "gameStarted", "f");
                    gameStarted = false;
                } else {
                    SteamMatchmaking.SetLobbyData(currentLobby, "gameStarted", "t");
                    gameStarted = true;
                }
            }
        }
    }

    /// <summary>
    /// The owner trusts its local field, while others read the lobby data on every call.
    /// </summary>
    public bool getGameStarted() {
        if(isOwner()) {
            return gameStarted;
        } else {
            return (SteamMatchmaking.GetLobbyData(currentLobby, "gameStarted").CompareTo("t") == 0);
        }
    }

    public CSteamID getCurrLobby () {
        return currentLobby;
    }

    public bool getMyReady () {
        return myReady;
    }

    public void loadMembers(){
        members.Clear();
        int size = SteamMatchmaking.GetNumLobbyMembers(currentLobby);
        for( int a = 0; a < size; a++){
            CSteamID member = SteamMatchmaking.GetLobbyMemberByIndex(currentLobby, a);
            members.Add(member.m_SteamID);
        }
    }

    public List <CSteamID> getMembers(){
        List <CSteamID> toReturn = new List<CSteamID>();
        foreach( ulong memberId in members) {
            if(memberId != SteamUser.GetSteamID().m_SteamID) {
                toReturn.Add(new CSteamID(memberId));
            }
        }
        return toReturn;
    }

    public List <CSteamID> getMembersWithMe(){
        List <CSteamID> toReturn = new List<CSteamID>();
        foreach( ulong memberId in members) {
            toReturn.Add(new CSteamID(memberId));
        }
        return toReturn;
    }

    public bool getInLobby () {
        return inLobby;
    }

    public int getNumLobbies() {
        return lobbyCount;
    }

    public LobbyDataUpdate_t getLatestDataUpdate() {
        return latestDataUpdate;
    }

    /// <summary>
    /// Returns true when not in any lobby, so owner-only checks pass there. In a lobby, it compares
    /// the owner's ID with this user's.
    /// </summary>
    public bool isOwner() {
        if(inLobby) {
            return (SteamMatchmaking.GetLobbyOwner(currentLobby) == SteamUser.GetSteamID());
        }
        return true;
    }
  

    /// <summary>
    /// Requests data for each listed lobby, which arrives later through OnGetLobbyInfo as
    /// OnLobbyListInfo. OnGetLobbyList fires straight away, before any of that data.
    /// </summary>
    void OnGetLobbiesList(LobbyMatchList_t result) {
        lobbyCount = (int)result.m_nLobbiesMatching;
        for(uint i=0;i<result.m_nLobbiesMatching;i++) {
            CSteamID lobby = SteamMatchmaking.GetLobbyByIndex((int)i);
            SteamMatchmaking.RequestLobbyData(lobby);
        }
        myEvents.OnGetLobbyList.Invoke();
    }

    /// <summary>
    /// Joining through the Steam friends UI counts as having an invite, so invite-only lobbies can
    /// be entered this way.
    /// </summary>
    void OnJoinRequested(GameLobbyJoinRequested_t result) {
        JoinLobby(result.m_steamIDLobby, true);
    }

    public void activateInviteOverlay() {
        if(inLobby && isOwner()) {
            SteamFriends.ActivateGameOverlayInviteDialog(currentLobby);
        }
    }

    public float getStartTimerMax(){
        return startTimerMax;
    }

    public void toggleVoice() {
        if(myVoice) {
            SteamUser.StopVoiceRecording();
            myVoice = false;
        } else {
            SteamUser.StartVoiceRecording();
            myVoice = true;
        }
    }

    public bool getVoice() {
        return myVoice;
    }

    /// <summary>
    /// Leaves the lobby and shuts down the Steam API before the singleton's own cleanup runs.
    /// </summary>
    void OnDestroy() {
        if(getInLobby()) {
            if(getVoice()) {
                SteamUser.StopVoiceRecording();
            }
            LeaveLobby();
        }
        SteamAPI.Shutdown();
        base.OnDestroy();
    }

    public void togglePrivacy () {
        if(isOwner()) {
            if(SteamMatchmaking.GetLobbyData(currentLobby, "inviteOnly").CompareTo("t") == 0) {
                SteamMatchmaking.SetLobbyData(currentLobby, "inviteOnly", "f");
            } else {
                SteamMatchmaking.SetLobbyData(currentLobby, "inviteOnly", "t");
            }
        }
    }
}

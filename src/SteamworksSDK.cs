/*
 * Steam-backed network SDK. It creates, lists, joins and leaves Steam lobbies and keeps a local
 * list of member IDs. Lobby settings and per-member flags are stored as Steam lobby data strings,
 * and peer-to-peer packets are sent and received. Init must run before lobby or P2P use because it
 * registers the callback handlers. Update pumps SteamAPI.RunCallbacks every frame, so those
 * handlers run inside Update. CreateLobby and JoinLobby set steamWorking until their result
 * callback clears it, blocking overlapping requests. Booleans are written as "t" or "f" and read
 * as true only for exactly "t".
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SteamworksSDK : MonoBehaviour, INetworkSDK
{
    [System.Serializable]
    public class Events
    {
        public UnityEvent OnGetLobbyList;
        public UnityEvent OnLobbyListInfo;
        public UnityEvent OnLobbyInfo;
        public UnityEvent OnPlayerChange;
        public UnityEvent OnJoinLobby;
        public UnityEvent OnExitLobby;
    }

    /// <summary>
    /// Steam IDs of the current lobby's members, including the local user. OnLobbyEntered fills it,
    /// OnChatUpdate and OnGetLobbyInfo update it, and create, join and leave clear it. It decides
    /// which P2P session requests are accepted and which sessions are closed on leaving.
    /// </summary>
    private List<ulong> members;
    protected Callback<P2PSessionRequest_t> p2pSessionRequestCallback;
    protected Callback<P2PSessionConnectFail_t> p2pSessionConnectFailCallback;
    protected Callback<SocketStatusCallback_t> socketStatusCallback;

    /// <summary>
    /// Nil whenever not in a lobby. CreateLobby requires Nil, JoinLobby leaves first when it is not
    /// Nil, and every lobby getter and setter below works on this ID.
    /// </summary>
    private CSteamID currentLobby = CSteamID.Nil;
    private CSteamID myId;
    /// <summary>
    /// Set between calling CreateLobby or JoinLobby on Steam and receiving the matching created or
    /// entered callback. While set, further create and join calls are ignored.
    /// </summary>
    private bool steamWorking = false;
    
    protected Callback<LobbyCreated_t> Callback_lobbyCreated;
    protected Callback<LobbyMatchList_t> Callback_lobbyList;
    protected Callback<LobbyEnter_t> Callback_lobbyEnter;
    protected Callback<LobbyDataUpdate_t> Callback_lobbyInfo; // callback works on sucess or failure
    
    protected Callback<LobbyKicked_t> Callback_lobbyKicked;
    protected Callback<LobbyChatUpdate_t> Callback_LobbyChatUpdate; // update members
    protected Callback<LobbyChatMsg_t> Callback_LobbyChatMsg; // incoming chat message

    protected Callback<GameLobbyJoinRequested_t> Callback_JoinRequested; // invite clicked

    private string lobbyName;

    /// <summary>
    /// Number of lobbies in the last list result; GetLobbies reads lobbies by index only below this
    /// count.
    /// </summary>
    private int lobbyCount;

    public Events myEvents;

    /// <summary>
    /// Initialises Steam as soon as the component loads. If that fails, it asks Steam to relaunch
    /// the app under the given app ID and quits; Init repeats the same check.
    /// </summary>
    private void Awake()
    {
        members = new List<ulong>();
        if (!SteamAPI.Init())
        {
            SteamAPI.RestartAppIfNecessary(new AppId_t(850450));
            Application.Quit();
        }
    }

    void Update()
    {
        // Dispatches pending Steam callbacks, which drives every handler registered in Init.
        SteamAPI.RunCallbacks();

        //Receive messages in the Read Loop

        uint msgSize = 0;
        // Drains all waiting packets in the same frame. Each packet is read into a buffer of the
        // reported size and passed, with the sender's ID, to the network manager.
        while (SteamNetworking.IsP2PPacketAvailable(out msgSize))
        {
            byte[] data = new byte[msgSize];
            uint bytesread = 0;
            CSteamID remoteClient;
            if (SteamNetworking.ReadP2PPacket(data, msgSize, out bytesread, out remoteClient))
            {
                Singleton<NetworkManager>.instance.ParseMessage(remoteClient.m_SteamID, data);
            }
        }
    }

    /// <summary>
    /// Returns whether the DLC with the given app ID is installed. If it is not and prompt is true,
    /// the Steam overlay also opens that DLC's store page.
    /// </summary>
    public bool OwnsDLC(uint dlc, bool prompt = true)
    {
        bool output = SteamApps.BIsDlcInstalled(new AppId_t(dlc));
        if(!output && prompt)
        {
            SteamFriends.ActivateGameOverlayToStore(new AppId_t(dlc), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
        }
        return output;
    }
    
    /// <summary>
    /// Records the local Steam ID used by LocalId, IsLocalOwner and MyReady, and registers the
    /// handlers. The Callback objects are kept in fields so they stay alive for as long as this
    /// component does.
    /// </summary>
    public void Init()
    {
        if (!SteamAPI.Init())
        {
            SteamAPI.RestartAppIfNecessary(new AppId_t(850450));
            Application.Quit();
        }

        myId = SteamUser.GetSteamID();

        p2pSessionRequestCallback = Callback<P2PSessionRequest_t>.Create(OnP2PSessionRequest);
        p2pSessionConnectFailCallback = Callback<P2PSessionConnectFail_t>.Create(OnP2PSessionConenctFail);
        socketStatusCallback = Callback<SocketStatusCallback_t>.Create(OnSocketStatusCallback);

        Callback_lobbyCreated = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
        Callback_lobbyEnter = Callback<LobbyEnter_t>.Create(OnLobbyEntered);

        Callback_JoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnJoinRequested);

        Callback_LobbyChatUpdate = Callback<LobbyChatUpdate_t>.Create(OnChatUpdate);

        Callback_lobbyInfo = Callback<LobbyDataUpdate_t>.Create(OnGetLobbyInfo);
        Callback_lobbyList = Callback<LobbyMatchList_t>.Create(OnGetLobbiesList);
    }

    /// <summary>
    /// Returns the live list rather than a copy, so callers see later membership changes.
    /// </summary>
    public List<ulong> GetMembers()
    {
        return members;
    }

    /// <summary>
    /// True only if the member's isVR member data is exactly "t", as published by OnLobbyEntered.
    /// </summary>
    public bool GetMemberVRState(ulong memberId)
    {
        return SteamMatchmaking.GetLobbyMemberData(currentLobby, (CSteamID)memberId, "isVR").CompareTo("t") == 0;
    }

    /// <summary>
    /// Reads the "ready" key written by SetReady, OnLobbyEntered, LeaveLobby and OnApplicationQuit.
    /// </summary>
    public bool GetMemberReady(ulong memberId)
    {
        return SteamMatchmaking.GetLobbyMemberData(currentLobby, (CSteamID)memberId, "ready").CompareTo("t") == 0;
    }

    #region Lobby Management

    /// <summary>
    /// Handles the result of RequestLobbyList. It stores the count and requests each listed lobby's
    /// data; each answer arrives through OnGetLobbyInfo, which notifies the network manager when
    /// not in a lobby.
    /// </summary>
    private void OnGetLobbiesList(LobbyMatchList_t param)
    {
        lobbyCount = (int)param.m_nLobbiesMatching;
        for (int i = 0; i < param.m_nLobbiesMatching; i++)
        {
            CSteamID lsid = SteamMatchmaking.GetLobbyByIndex(i);
            SteamMatchmaking.RequestLobbyData(lsid);
        }
    }

    public void RequestList()
    {
        SteamMatchmaking.RequestLobbyList();
    }

    /// <summary>
    /// Builds a new Lobby for each valid lobby in the last list, with name, member count and flags
    /// read from lobby data. A level that int.Parse rejects, such as "abc", is logged and becomes
    /// 0; the "-1" written at creation parses to -1.
    /// </summary>
    public List<Lobby> GetLobbies()
    {
        List<Lobby> lobbies = new List<Lobby>();
        for (int i = 0; i < lobbyCount; i++)
        {
            CSteamID lsid = SteamMatchmaking.GetLobbyByIndex(i);
            if (lsid.IsValid())
            {
                string name = SteamMatchmaking.GetLobbyData(lsid, "name");
                int count = SteamMatchmaking.GetNumLobbyMembers(lsid);
                bool started = SteamMatchmaking.GetLobbyData(lsid, "gameStarted").CompareTo("t") == 0;
                bool invite = SteamMatchmaking.GetLobbyData(lsid, "inviteOnly").CompareTo("t") == 0;
                bool challenge = SteamMatchmaking.GetLobbyData(lsid, "challengeMode").CompareTo("t") == 0;
                int lvl = 0;
                try
                {
                    lvl = int.Parse(SteamMatchmaking.GetLobbyData(lsid, "level"));
                }
                catch (System.FormatException)
                {
                    Debug.LogWarning("Found a lobby with level: " + SteamMatchmaking.GetLobbyData(lsid, "level"));
                    lvl = 0;
                }
                // Lobby is a ScriptableObject, so it is created with CreateInstance.
                Lobby lb = ScriptableObject.CreateInstance<Lobby>();
                lb.name = name;
                lb.lobbyID = lsid.m_SteamID;
                lb.memberCount = count;
                lb.gameStarted = started;
                lb.isPrivate = invite;
                lb.level = lvl;
                lb.challengeMode = challenge;
                lobbies.Add(lb);
            }
        }
        return lobbies;
    }

    /// <summary>
    /// Reads one lobby the same way as GetLobbies but without logging bad levels. For an invalid ID
    /// the result keeps the name "Invalid Lobby" and every other field at its default.
    /// </summary>
    public Lobby GetLobbyByID(ulong lobbyID)
    {
        Lobby res = ScriptableObject.CreateInstance<Lobby>();
        res.name = "Invalid Lobby";
        CSteamID lsid = (CSteamID)lobbyID;
        if(lsid.IsValid())
        {
            string name = SteamMatchmaking.GetLobbyData(lsid, "name");
            int count = SteamMatchmaking.GetNumLobbyMembers(lsid);
            bool started = SteamMatchmaking.GetLobbyData(lsid, "gameStarted").CompareTo("t") == 0;
            bool invite = SteamMatchmaking.GetLobbyData(lsid, "inviteOnly").CompareTo("t") == 0;
            bool challenge = SteamMatchmaking.GetLobbyData(lsid, "challengeMode").CompareTo("t") == 0;
            int lvl = 0;
            try
            {
                lvl = int.Parse(SteamMatchmaking.GetLobbyData(lsid, "level"));
            }
            catch (System.FormatException)
            {
                lvl = 0;
            }
            res.name = name;
            res.lobbyID = lsid.m_SteamID;
            res.memberCount = count;
            res.gameStarted = started;
            res.isPrivate = invite;
            res.level = lvl;
            res.challengeMode = challenge;
        }
        return res;
    }

    /// <summary>
    /// Ignored while already in a lobby or while a request is pending. The name waits in lobbyName
    /// until OnLobbyCreated writes it to lobby data. The lobby is public, with the network
    /// manager's lobbySize as its member limit.
    /// </summary>
    public void CreateLobby(string name)
    {
        if (currentLobby == CSteamID.Nil && !steamWorking)
        {
            lobbyName = name;
            members.Clear();
            steamWorking = true;
            SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, Singleton<NetworkManager>.instance.lobbySize);
        }
    }

    /// <summary>
    /// On success it records the lobby and writes its defaults: not started, level -1, public,
    /// challenge mode off, hints and timer on, and -1 for hints used and time left. On failure it
    /// logs the result and tells the network manager. Either way steamWorking is cleared first.
    /// </summary>
    private void OnLobbyCreated(LobbyCreated_t param)
    {
        steamWorking = false;
        if (param.m_eResult == EResult.k_EResultOK)
        {
            currentLobby = new CSteamID(param.m_ulSteamIDLobby);
            SteamMatchmaking.SetLobbyData(currentLobby, "name", lobbyName);
            SteamMatchmaking.SetLobbyData(currentLobby, "gameStarted", "f");
            SteamMatchmaking.SetLobbyData(currentLobby, "level", "-1");
            SteamMatchmaking.SetLobbyData(currentLobby, "inviteOnly", "f");
            SteamMatchmaking.SetLobbyData(currentLobby, "challengeMode", "f");
            SteamMatchmaking.SetLobbyData(currentLobby, "HintsOn", "t");
            SteamMatchmaking.SetLobbyData(currentLobby, "TimeOn", "t");
            SteamMatchmaking.SetLobbyData(currentLobby, "hintsUsed", "-1");
            SteamMatchmaking.SetLobbyData(currentLobby, "timeLeft", "-1");
        }
        else
        {
            Debug.LogError(param.m_eResult);
            Singleton<NetworkManager>.instance.LobbyCreationFailure();
        }
    }

    /// <summary>
    /// Ignored while a request is pending; otherwise any current lobby is left first. Without an
    /// invite, an inviteOnly lobby is refused through LobbyJoinFailure. A lobby whose gameStarted
    /// is "t" gets no join call and no notification, and steamWorking stays false.
    /// </summary>
    public void JoinLobby(ulong lobbyId, bool isInvited = false)
    {
        if (!steamWorking)
        {
            members.Clear();
            if (currentLobby != CSteamID.Nil)
            {
                LeaveLobby();
            }
            CSteamID newLobby = (CSteamID)lobbyId;
            if (!isInvited && SteamMatchmaking.GetLobbyData(newLobby, "inviteOnly").CompareTo("t") == 0)
            {
                Singleton<NetworkManager>.instance.LobbyJoinFailure();
                return;
            }
            else if (SteamMatchmaking.GetLobbyData(newLobby, "gameStarted").CompareTo("t") != 0)
            {
                SteamMatchmaking.JoinLobby(newLobby);
                steamWorking = true;
            }
        }
    }

    /// <summary>
    /// Runs when an invite is accepted in the Steam overlay; the network manager is told first, and
    /// the join bypasses the inviteOnly check.
    /// </summary>
    private void OnJoinRequested(GameLobbyJoinRequested_t param)
    {
        Singleton<NetworkManager>.instance.requestedLobbyByInvite();
        JoinLobby(param.m_steamIDLobby.m_SteamID, true);
    }

    private void OnLobbyEntered(LobbyEnter_t param)
    {
        steamWorking = false;
        // Only a response of 1 takes the success path; any other value reports LobbyJoinFailure
        // and is logged.
        if (param.m_EChatRoomEnterResponse == 1)
        {
            
            currentLobby = new CSteamID(param.m_ulSteamIDLobby);

            // Resets this member's ready and allHandshakes flags and publishes the VR state, so
            // other members read fresh values through GetMemberReady and GetMemberVRState.
            SteamMatchmaking.SetLobbyMemberData(currentLobby, "ready", "f");
            SteamMatchmaking.SetLobbyMemberData(currentLobby, "allHandshakes", "f");

            if (Singleton<NetworkManager>.instance.isVR)
            {
                SteamMatchmaking.SetLobbyMemberData(currentLobby, "isVR", "t");
            }
            else
            {
                SteamMatchmaking.SetLobbyMemberData(currentLobby, "isVR", "f");
            }

            // If the game has already started, the lobby is left again right away. Otherwise
            // members is filled from Steam's roster. LobbyJoinSuccess below is called in both
            // branches.
            if (SteamMatchmaking.GetLobbyData(currentLobby, "gameStarted").CompareTo("t") == 0)
            {
                LeaveLobby();
            }
            else
            {
                int memCount = SteamMatchmaking.GetNumLobbyMembers(currentLobby);
                for (int i = 0; i < memCount; i++)
                {
                    CSteamID newMem = SteamMatchmaking.GetLobbyMemberByIndex(currentLobby, i);
                    members.Add(newMem.m_SteamID);
                }
            }
            Singleton<NetworkManager>.instance.LobbyJoinSuccess();
        }
        else
        {
            Singleton<NetworkManager>.instance.LobbyJoinFailure();
            Debug.LogError(param.m_EChatRoomEnterResponse);
        }
    }

    /// <summary>
    /// Closes P2P sessions with every known member and empties the list. If in a lobby, it clears
    /// ready and leaves on Steam. Then it marks no lobby and requests a fresh lobby list. When not
    /// in a lobby, only the list clearing and refresh have an effect.
    /// </summary>
    public void LeaveLobby()
    {
            foreach (ulong member in members)
            {
                SteamNetworking.CloseP2PSessionWithUser((CSteamID)member);
            }
            members.Clear();

            if(currentLobby != CSteamID.Nil)
            {
                SteamMatchmaking.SetLobbyMemberData(currentLobby, "ready", "f");
                SteamMatchmaking.LeaveLobby(currentLobby);
            }
            
            currentLobby = CSteamID.Nil;

        SteamMatchmaking.RequestLobbyList();
    }

    /// <summary>
    /// Requests the current lobby's data, so OnGetLobbyInfo later reconciles members with Steam's
    /// roster. A state change of 1 adds a new user and 2 removes a present one; other values and
    /// repeats are only logged. Any update then clears the local ready flag if it was set.
    /// </summary>
    private void OnChatUpdate(LobbyChatUpdate_t param)
    {
        SteamMatchmaking.RequestLobbyData(currentLobby);
        if (param.m_rgfChatMemberStateChange == 1 && !members.Contains(param.m_ulSteamIDUserChanged))
        {
            members.Add(param.m_ulSteamIDUserChanged);
        }
        else if (param.m_rgfChatMemberStateChange == 2 && members.Contains(param.m_ulSteamIDUserChanged))
        {
            members.Remove(param.m_ulSteamIDUserChanged);
        }
        else
        {
            Debug.LogWarning("Chat Update " + param.m_rgfChatMemberStateChange + " was not understood");
        }

        if (MyReady == true)
        {
            SetReady(false);
        }
    }

    /// <summary>
    /// Handles every lobby data update without checking which lobby it concerns. In a lobby, it
    /// makes members match Steam's roster while keeping existing order. For example, members
    /// [A,B,C] against roster [A,C,D] becomes [A,B,C,D] and then [A,C,D]. Outside a lobby it only
    /// reports a list update.
    /// </summary>
    private void OnGetLobbyInfo(LobbyDataUpdate_t param)
    {
        if (currentLobby != CSteamID.Nil)
        {
            int memCount = SteamMatchmaking.GetNumLobbyMembers(currentLobby);
            List<ulong> currentMembers = new List<ulong>();
            for (int i = 0; i < memCount; i++)
            {
                CSteamID newMem = SteamMatchmaking.GetLobbyMemberByIndex(currentLobby, i);
                currentMembers.Add(newMem.m_SteamID);
                if (!members.Contains(newMem.m_SteamID))
                {
                    members.Add(newMem.m_SteamID);
                }
            }
            int index = 0;
            // The index advances only when nothing was removed, because Remove shifts the next
            // item into the current slot.
            while (index < members.Count)
            {
                if (!currentMembers.Contains(members[index]))
                {
                    members.Remove(members[index]);
                }
                else
                {
                    index++;
                }
            }
            Singleton<NetworkManager>.instance.LobbyDataUpdate();
        }
        else
        {
            Singleton<NetworkManager>.instance.LobbyListUpdate();
        }
    }

    #endregion

    #region Lobby Info

    /// <summary>
    /// id representing the local steamworksSDK
    /// </summary>
	public ulong LocalId
    {
        get { return myId.m_SteamID; }
    }

    /// <summary>
    /// the steam user name of the player running this client
    /// </summary>
    public string LocalName
    {
        get { return SteamFriends.GetPersonaName(); }
    }

    /// <summary>
    /// Reads the local member's "ready" key.
    /// </summary>
    public bool MyReady
    {
        get { return SteamMatchmaking.GetLobbyMemberData(currentLobby, myId, "ready").CompareTo("t") == 0; }
    }
    
    public ulong LobbyOwner
    {
        get { return SteamMatchmaking.GetLobbyOwner(currentLobby).m_SteamID; }
    }

    /// <summary>
    /// Compares the owner of currentLobby with the local ID recorded in Init.
    /// </summary>
    public bool IsLocalOwner
    {
        get { return SteamMatchmaking.GetLobbyOwner(currentLobby).m_SteamID == myId.m_SteamID; }
    }
    
    /// <summary>
    /// True means invite-only; JoinLobby refuses such lobbies unless the join came from an invite.
    /// </summary>
    public bool LobbyPrivacy
    {
        get { return SteamMatchmaking.GetLobbyData(currentLobby, "inviteOnly").CompareTo("t") == 0; }
        set { if (value) { SteamMatchmaking.SetLobbyData(currentLobby, "inviteOnly", "t"); } else { SteamMatchmaking.SetLobbyData(currentLobby, "inviteOnly", "f"); } }
    }

    public int LobbyLevel
    {
        get
        {
            // Text that int.Parse rejects reads as 0; the -1 written at creation parses normally.
            int lvl = 0;
            try
            {
                lvl = int.Parse(SteamMatchmaking.GetLobbyData(currentLobby, "level"));
            }
            catch (System.FormatException)
            {
                lvl = 0;
            }
            return lvl;
        }
        set { SteamMatchmaking.SetLobbyData(currentLobby, "level", value.ToString()); }
    }

    public bool ChallengeMode
    {
        get
        {
            return SteamMatchmaking.GetLobbyData(currentLobby, "challengeMode").CompareTo("t") == 0;
        }
        set { if (value) { SteamMatchmaking.SetLobbyData(currentLobby, "challengeMode", "t"); } else { SteamMatchmaking.SetLobbyData(currentLobby, "challengeMode", "f"); } }
    }

    public bool HintsOn
    {
        get
        {
            return SteamMatchmaking.GetLobbyData(currentLobby, "HintsOn").CompareTo("t") == 0;
        }
        set { if (value) { SteamMatchmaking.SetLobbyData(currentLobby, "HintsOn", "t"); } else { SteamMatchmaking.SetLobbyData(currentLobby, "HintsOn", "f"); } }
    }

    public bool TimeOn
    {
        get
        {
            return SteamMatchmaking.GetLobbyData(currentLobby, "TimeOn").CompareTo("t") == 0;
        }
        set { if (value) { SteamMatchmaking.SetLobbyData(currentLobby, "TimeOn", "t"); } else { SteamMatchmaking.SetLobbyData(currentLobby, "TimeOn", "f"); } }
    }

    public int HintsUsed
    {
        get {
            // Unlike LobbyLevel, text that int.Parse rejects reads as -1, the same value
            // OnLobbyCreated writes initially.
            int result = 0;
            try
            {
                result = int.Parse(SteamMatchmaking.GetLobbyData(currentLobby, "hintsUsed"));
            }
            catch(System.FormatException)
            {
                result = -1;
            }
            return result;
        }
        set { SteamMatchmaking.SetLobbyData(currentLobby, "hintsUsed", value.ToString()); ; }
    }

    public float TimeLeft
    {
        get {
            float result = 0;
            try
            {
                // Both the getter and setter use the invariant culture, so 12.5 is stored as
                // "12.5" and reads back as 12.5 even where the locale uses a comma separator. Text
                // that float.Parse rejects reads as -1.
                result = float.Parse(SteamMatchmaking.GetLobbyData(currentLobby, "timeLeft"), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (System.FormatException)
            {
                result = -1;
            }
            return result;
        }
        set { SteamMatchmaking.SetLobbyData(currentLobby, "timeLeft", value.ToString(System.Globalization.CultureInfo.InvariantCulture)); ; }
    }

    public bool GameStarted
    {
        get { return SteamMatchmaking.GetLobbyData(currentLobby, "gameStarted").CompareTo("t") == 0;  }
        // Unlike SetGameStarted, this setter does not check ownership.
        set { if (value) { SteamMatchmaking.SetLobbyData(currentLobby, "gameStarted", "t"); } else { SteamMatchmaking.SetLobbyData(currentLobby, "gameStarted", "f"); } }
    }

    /// <summary>
    /// Writes the local member's ready key in the current lobby; OnChatUpdate sets it back to false
    /// on any membership change.
    /// </summary>
    public void SetReady(bool toSet)
    {
        if (toSet)
        {
            SteamMatchmaking.SetLobbyMemberData(currentLobby, "ready", "t");
        }
        else
        {
            SteamMatchmaking.SetLobbyMemberData(currentLobby, "ready", "f");
        }
    }

    public void SetGameStarted(bool toSet)
    {
        // Only the lobby owner changes the flag; for anyone else the call does nothing.
        if (IsLocalOwner)
        {
            if (toSet)
            {
                SteamMatchmaking.SetLobbyData(currentLobby, "gameStarted", "t");
            }
            else
            {
                SteamMatchmaking.SetLobbyData(currentLobby, "gameStarted", "f");
            }
        }
    }

    public string GetMemberName(ulong member)
    {
        return SteamFriends.GetFriendPersonaName((CSteamID)member);
    }

    #endregion

    #region Network Interface

    /// <summary>
    /// Packets addressed to the local ID are dropped. The whole array is sent, using Steam's
    /// unreliable send type when unreliable is true and the reliable one otherwise.
    /// </summary>
    public void sendData(ulong remoteId, byte[] data, bool unreliable)
    {
        if(remoteId != LocalId)
        {
            if (!unreliable)
            {
                SteamNetworking.SendP2PPacket((CSteamID)remoteId, data, (uint)data.Length, EP2PSend.k_EP2PSendReliable);
            }
            else
            {
                SteamNetworking.SendP2PPacket((CSteamID)remoteId, data, (uint)data.Length, EP2PSend.k_EP2PSendUnreliable);
            }
        }
    }

    #endregion

    private void OnP2PSessionConenctFail(P2PSessionConnectFail_t result)
    {
        // Only logs the failure; the member stays in members.
        Debug.Log("[" + 1203 + " - P2PSessionConnectFail] - " + result.m_steamIDRemote + " -- " + result.m_eP2PSessionError);
    }

    private void OnSocketStatusCallback(SocketStatusCallback_t result)
    {
        Debug.Log("[" + 1201 + " - SocketStatusCallback] - " + result.m_hSocket + " -- " + result.m_hListenSocket + " -- " + result.m_steamIDRemote + " -- " + result.m_eSNetSocketState);
    }

    /// <summary>
    /// Accepts a P2P session only from an ID already in members. Any other request is logged and
    /// left unaccepted, so a peer must be added by the lobby callbacks before its packets are
    /// accepted.
    /// </summary>
    private void OnP2PSessionRequest(P2PSessionRequest_t request)
    {
        CSteamID clientId = request.m_steamIDRemote;
        if (members.Contains(clientId.m_SteamID))
        {
            SteamNetworking.AcceptP2PSessionWithUser(clientId);
        }
        else
        {
            Debug.LogError("P2P Error: Unexpected session request from " + SteamFriends.GetFriendPersonaName(clientId));
        }
    }

    /// <summary>
    /// Runs the same cleanup as LeaveLobby but does not request a new lobby list, since the
    /// application is closing.
    /// </summary>
    void OnApplicationQuit()
    {
        foreach (ulong member in members)
        {
            SteamNetworking.CloseP2PSessionWithUser((CSteamID)member);
        }
        members.Clear();

        if (currentLobby != CSteamID.Nil)
        {
            SteamMatchmaking.SetLobbyMemberData(currentLobby, "ready", "f");
            SteamMatchmaking.LeaveLobby(currentLobby);
        }
    }

    public void ActivateInviteOverlay()
    {
        // Only the lobby owner opens the Steam invite dialog for the current lobby.
        if (IsLocalOwner)
        {
            SteamFriends.ActivateGameOverlayInviteDialog(currentLobby);
        }
    }
}

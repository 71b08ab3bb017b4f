// Stand-in for the Steamworks ids, enums, callback results and Callback<T> (Steam not available here):
// only the members the game's scripts use; results reach handlers through SteamAPI.RunCallbacks.
using System;

namespace Steamworks
{
    [Serializable]
    public struct CSteamID : IEquatable<CSteamID>
    {
        public static readonly CSteamID Nil = new CSteamID();
        public ulong m_SteamID;

        public CSteamID(ulong id) { m_SteamID = id; }
        /// <summary>
        /// Any nonzero id counts as valid in this stub, unlike Steamworks.NET, whose IsValid also
        /// rejects ids whose account type, universe or instance is invalid.
        /// </summary>
        public bool IsValid() { return m_SteamID != 0; }

        public static explicit operator CSteamID(ulong id) { return new CSteamID(id); }
        public static bool operator ==(CSteamID a, CSteamID b) { return a.m_SteamID == b.m_SteamID; }
        public static bool operator !=(CSteamID a, CSteamID b) { return a.m_SteamID != b.m_SteamID; }
        public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
        public override bool Equals(object obj) { return obj is CSteamID o && Equals(o); }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint id) { m_AppId = id; }
        public override string ToString() { return m_AppId.ToString(); }
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong handle) { m_SteamAPICall = handle; }
    }

    public enum EResult { k_EResultOK = 1, k_EResultFail = 2 }
    public enum ELobbyType { k_ELobbyTypePublic = 2 }
    public enum EP2PSend { k_EP2PSendUnreliable = 0, k_EP2PSendReliable = 2 }
    public enum EChatEntryType { k_EChatEntryTypeInvalid = 0, k_EChatEntryTypeChatMsg = 1 }
    public enum EChatMemberStateChange { k_EChatMemberStateChangeEntered = 1, k_EChatMemberStateChangeLeft = 2 }
    public enum EOverlayToStoreFlag { k_EOverlayToStoreFlag_None = 0 }
    public enum EVoiceResult
    {
        k_EVoiceResultOK = 0, k_EVoiceResultNotRecording = 2, k_EVoiceResultNoData = 3,
        k_EVoiceResultBufferTooSmall = 4, k_EVoiceResultDataCorrupted = 5
    }

    // Enter response 1 = success, 2 = lobby does not exist, 4 = full.
    public struct LobbyCreated_t { public EResult m_eResult; public ulong m_ulSteamIDLobby; }
    public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; public uint m_EChatRoomEnterResponse; }
    public struct LobbyMatchList_t { public uint m_nLobbiesMatching; }
    public struct LobbyDataUpdate_t { public ulong m_ulSteamIDLobby; public ulong m_ulSteamIDMember; public byte m_bSuccess; }
    public struct LobbyChatUpdate_t
    {
        public ulong m_ulSteamIDLobby; public ulong m_ulSteamIDUserChanged; public ulong m_ulSteamIDMakingChange;
        public uint m_rgfChatMemberStateChange;
    }
    public struct LobbyChatMsg_t { public ulong m_ulSteamIDLobby; public ulong m_ulSteamIDUser; public byte m_eChatEntryType; public uint m_iChatID; }
    public struct LobbyKicked_t { }
    public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; public CSteamID m_steamIDFriend; }
    public struct P2PSessionRequest_t { public CSteamID m_steamIDRemote; }
    public struct P2PSessionConnectFail_t { public CSteamID m_steamIDRemote; public byte m_eP2PSessionError; }
    public struct SocketStatusCallback_t { public uint m_hSocket; public uint m_hListenSocket; public CSteamID m_steamIDRemote; public int m_eSNetSocketState; }
    public struct UserStatsReceived_t { public EResult m_eResult; public CSteamID m_steamIDUser; }
    public struct UserStatsStored_t { public EResult m_eResult; }
    public struct UserAchievementStored_t { public string m_rgchAchievementName; }

    /// Registers a handler for results of type T; kept until SteamStandIn.Reset (the same handler twice counts once).
    public sealed class Callback<T> where T : struct
    {
        /// <summary>
        /// The object returned here has no Dispose or Unregister and holds no link to the handler,
        /// unlike Steamworks.NET, where disposing or unregistering a Callback stops its handler
        /// being called.
        /// </summary>
        public static Callback<T> Create(Action<T> handler)
        {
            SteamStandIn.Register(handler);
            return new Callback<T>();
        }
    }
}

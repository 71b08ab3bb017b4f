// Stand-in for the Steam client and back end (not available here): an in-memory world of users and
// lobbies. The Steam API classes act in it as the local user; tests and hosts act as other users.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    internal sealed class StandInLobby
    {
        public CSteamID Id;
        public ELobbyType Type;
        public int MaxMembers;
        public SteamStandInUser Owner;
        public readonly List<SteamStandInUser> Members = new List<SteamStandInUser>();
        public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
        public readonly Dictionary<ulong, Dictionary<string, string>> MemberData = new Dictionary<ulong, Dictionary<string, string>>();
        public readonly List<(CSteamID user, byte[] body)> Chat = new List<(CSteamID, byte[])>();
    }

    /// A Steam user: the local one (SteamStandIn.LocalUser) or a remote one a test plays.
    public sealed class SteamStandInUser
    {
        internal readonly List<(CSteamID from, byte[] data, int channel)> Inbox = new List<(CSteamID, byte[], int)>();
        internal readonly HashSet<ulong> Sessions = new HashSet<ulong>(); // peers whose packets are accepted
        internal readonly HashSet<ulong> Requested = new HashSet<ulong>();

        public CSteamID Id { get; }
        public string Name { get; }

        internal SteamStandInUser(CSteamID id, string name) { Id = id; Name = name; }

        bool IsLocal { get { return this == SteamStandIn.LocalUser; } }

        public CSteamID CreateLobby(ELobbyType type, int maxMembers)
        {
            StandInLobby lobby = new StandInLobby { Id = SteamStandIn.NewLobbyId(), Type = type, MaxMembers = maxMembers, Owner = this };
            lobby.Members.Add(this);
            SteamStandIn.Lobbies.Add(lobby);
            return lobby.Id;
        }

        // Enter response: 1 success, 2 no such lobby, 4 full.
        internal uint Enter(CSteamID id)
        {
            StandInLobby lobby = SteamStandIn.FindLobby(id);
            if (lobby == null) return 2;
            if (lobby.Members.Contains(this)) return 1;
            if (lobby.Members.Count >= lobby.MaxMembers) return 4;
            lobby.Members.Add(this);
            SteamStandIn.ChatUpdate(lobby, this, EChatMemberStateChange.k_EChatMemberStateChangeEntered);
            return 1;
        }

        public bool JoinLobby(CSteamID lobby) { return Enter(lobby) == 1; }

        public void LeaveLobby(CSteamID id)
        {
            StandInLobby lobby = SteamStandIn.FindLobby(id);
            if (lobby == null || !lobby.Members.Remove(this)) return;
            lobby.MemberData.Remove(Id.m_SteamID);
            if (lobby.Members.Count == 0)
            {
                SteamStandIn.Lobbies.Remove(lobby);
                return;
            }
            SteamStandIn.ChatUpdate(lobby, this, EChatMemberStateChange.k_EChatMemberStateChangeLeft);
            if (lobby.Owner == this)
            {
                lobby.Owner = lobby.Members[0];
                SteamStandIn.DataUpdate(lobby, lobby.Id);
            }
        }

        public bool SetLobbyData(CSteamID id, string key, string value)
        {
            StandInLobby lobby = SteamStandIn.FindLobby(id);
            if (lobby == null || lobby.Owner != this) return false;
            lobby.Data[key] = value;
            SteamStandIn.DataUpdate(lobby, lobby.Id);
            return true;
        }

        public bool SetMemberData(CSteamID id, string key, string value)
        {
            StandInLobby lobby = SteamStandIn.FindLobby(id);
            if (lobby == null || !lobby.Members.Contains(this)) return false;
            if (!lobby.MemberData.TryGetValue(Id.m_SteamID, out Dictionary<string, string> data))
                lobby.MemberData[Id.m_SteamID] = data = new Dictionary<string, string>();
            data[key] = value;
            SteamStandIn.DataUpdate(lobby, Id);
            return true;
        }

        public bool SendChat(CSteamID id, byte[] message)
        {
            StandInLobby lobby = SteamStandIn.FindLobby(id);
            if (lobby == null || !lobby.Members.Contains(this)) return false;
            lobby.Chat.Add((Id, message.ToArray()));
            SteamStandIn.ToMembers(lobby, new LobbyChatMsg_t
            {
                m_ulSteamIDLobby = id.m_SteamID, m_ulSteamIDUser = Id.m_SteamID,
                m_eChatEntryType = (byte)EChatEntryType.k_EChatEntryTypeChatMsg, m_iChatID = (uint)(lobby.Chat.Count - 1)
            });
            return true;
        }

        public bool SendP2P(CSteamID to, byte[] data, int channel = 0) { return Send(to, data, data.Length, channel); }

        internal bool Send(CSteamID to, byte[] data, int length, int channel)
        {
            SteamStandInUser target = SteamStandIn.FindUser(to);
            if (target == null)
            {
                if (IsLocal) SteamStandIn.Post(new P2PSessionConnectFail_t { m_steamIDRemote = to, m_eP2PSessionError = 3 });
                return false;
            }
            Sessions.Add(to.m_SteamID);
            target.Inbox.Add((Id, data.Take(length).ToArray(), channel));
            if (target.IsLocal && !target.Sessions.Contains(Id.m_SteamID) && target.Requested.Add(Id.m_SteamID))
                SteamStandIn.Post(new P2PSessionRequest_t { m_steamIDRemote = Id });
            return true;
        }

        /// Takes every packet sent to this (remote) user so far.
        public List<(CSteamID from, byte[] data, int channel)> ReadP2P()
        {
            List<(CSteamID, byte[], int)> read = new List<(CSteamID, byte[], int)>(Inbox);
            Inbox.Clear();
            return read;
        }

        public void InviteLocal(CSteamID lobby)
        {
            SteamStandIn.Post(new GameLobbyJoinRequested_t { m_steamIDLobby = lobby, m_steamIDFriend = Id });
        }
    }

    /// The host's and tests' handle on the stand-in world.
    public static class SteamStandIn
    {
        static readonly List<Action> queue = new List<Action>();
        static readonly Dictionary<Type, List<Delegate>> handlers = new Dictionary<Type, List<Delegate>>();
        static readonly List<SteamStandInUser> users = new List<SteamStandInUser>();
        static readonly HashSet<uint> ownedDlc = new HashSet<uint>();
        static readonly List<string> overlays = new List<string>();
        internal static readonly List<StandInLobby> Lobbies = new List<StandInLobby>();
        internal static List<CSteamID> LastList = new List<CSteamID>();
        internal static readonly List<string> AchievementsSet = new List<string>();
        internal static readonly List<string> AchievementsStored = new List<string>();
        internal static bool StatsLoaded;
        internal static readonly List<short> Microphone = new List<short>();
        internal static bool Recording;
        static ulong lastUserId, lastLobbyId, lastCall;

        static SteamStandIn() { Reset(); }

        public static SteamStandInUser LocalUser { get; private set; }
        /// True after SteamAPI.Init, false after SteamAPI.Shutdown.
        public static bool Running { get; internal set; }
        public static IReadOnlyList<string> Overlays { get { return overlays; } }
        /// Achievements the local user has set and stored.
        public static IReadOnlyList<string> Achievements { get { return AchievementsStored; } }

        public static void Reset()
        {
            queue.Clear(); handlers.Clear(); users.Clear(); ownedDlc.Clear(); overlays.Clear(); Lobbies.Clear();
            LastList = new List<CSteamID>();
            AchievementsSet.Clear(); AchievementsStored.Clear(); StatsLoaded = false;
            Microphone.Clear(); Recording = false; Running = false;
            lastUserId = 76561198000000000UL; lastLobbyId = 109775240000000000UL; lastCall = 0;
            LocalUser = AddUser("Player");
        }

        public static SteamStandInUser AddUser(string personaName)
        {
            SteamStandInUser user = new SteamStandInUser(new CSteamID(++lastUserId), personaName);
            users.Add(user);
            return user;
        }

        public static void MarkDlcOwned(AppId_t dlc) { ownedDlc.Add(dlc.m_AppId); }

        /// The microphone hears these samples; only what arrives while recording is captured.
        public static void PushMicrophone(short[] samples) { if (Recording) Microphone.AddRange(samples); }

        internal static bool OwnsDlc(AppId_t dlc) { return ownedDlc.Contains(dlc.m_AppId); }
        internal static void OpenOverlay(string what) { overlays.Add(what); }
        internal static CSteamID NewLobbyId() { return new CSteamID(++lastLobbyId); }
        internal static SteamAPICall_t NewCall() { return new SteamAPICall_t(++lastCall); }
        internal static SteamStandInUser FindUser(CSteamID id) { return users.Find(u => u.Id == id); }
        internal static StandInLobby FindLobby(CSteamID id) { return Lobbies.Find(l => l.Id == id); }

        internal static void Register<T>(Action<T> handler)
        {
            if (!handlers.TryGetValue(typeof(T), out List<Delegate> list)) handlers[typeof(T)] = list = new List<Delegate>();
            // Steamworks.NET keeps each Callback separate, so the same handler registered twice
            // runs twice there; here it runs once.
            if (!list.Contains(handler)) list.Add(handler);
        }

        /// Queues a result for the local user; before runs when it is delivered.
        internal static void Post<T>(T result, Action before = null)
        {
            queue.Add(() =>
            {
                before?.Invoke();
                if (handlers.TryGetValue(typeof(T), out List<Delegate> list))
                    foreach (Action<T> h in list.ToArray()) h(result);
            });
        }

        /// Delivers what was queued before this call; results queued by handlers wait for the next call.
        internal static void Deliver()
        {
            Action[] now = queue.ToArray();
            queue.Clear();
            foreach (Action a in now) a();
        }

        internal static void ToMembers<T>(StandInLobby lobby, T result)
        {
            if (lobby.Members.Contains(LocalUser)) Post(result);
        }

        internal static void ChatUpdate(StandInLobby lobby, SteamStandInUser user, EChatMemberStateChange change)
        {
            if (user == LocalUser) return;
            ToMembers(lobby, new LobbyChatUpdate_t
            {
                m_ulSteamIDLobby = lobby.Id.m_SteamID, m_ulSteamIDUserChanged = user.Id.m_SteamID,
                m_ulSteamIDMakingChange = user.Id.m_SteamID, m_rgfChatMemberStateChange = (uint)change
            });
        }

        internal static void DataUpdate(StandInLobby lobby, CSteamID member)
        {
            ToMembers(lobby, new LobbyDataUpdate_t { m_ulSteamIDLobby = lobby.Id.m_SteamID, m_ulSteamIDMember = member.m_SteamID, m_bSuccess = 1 });
        }
    }
}

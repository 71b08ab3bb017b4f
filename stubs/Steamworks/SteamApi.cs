// Stand-in for the Steamworks API classes (Steam not available here): the calls the game's scripts
// make, acting as the local user in SteamStandIn's in-memory world.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Steamworks
{
    public static class SteamAPI
    {
        /// <summary>
        /// Always returns true, unlike Steamworks' SteamAPI.Init, which returns false when the
        /// Steam client is not running; here it only marks SteamStandIn as running.
        /// </summary>
        public static bool Init() { SteamStandIn.Running = true; return true; }
        /// <summary>
        /// Always false, so the game never relaunches through Steam, whereas the real call returns
        /// true when the process was not started by Steam and should exit.
        /// </summary>
        public static bool RestartAppIfNecessary(AppId_t app) { return false; }
        public static void Shutdown() { SteamStandIn.Running = false; }
        public static void RunCallbacks() { SteamStandIn.Deliver(); }
    }

    public static class SteamApps
    {
        public static bool BIsDlcInstalled(AppId_t dlc) { return SteamStandIn.OwnsDlc(dlc); }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { return SteamStandIn.LocalUser.Name; }

        public static string GetFriendPersonaName(CSteamID user)
        {
            SteamStandInUser u = SteamStandIn.FindUser(user);
            return u == null ? "" : u.Name;
        }

        public static void ActivateGameOverlayInviteDialog(CSteamID lobby) { SteamStandIn.OpenOverlay("invite:" + lobby); }
        /// <summary>
        /// The store flag is ignored; only the app ID reaches the overlay record.
        /// </summary>
        public static void ActivateGameOverlayToStore(AppId_t app, EOverlayToStoreFlag flag) { SteamStandIn.OpenOverlay("store:" + app); }
    }

    public static class SteamMatchmaking
    {
        static SteamStandInUser Me { get { return SteamStandIn.LocalUser; } }

        public static SteamAPICall_t CreateLobby(ELobbyType type, int cMaxMembers)
        {
            CSteamID id = Me.CreateLobby(type, cMaxMembers);
            SteamStandIn.Post(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = id.m_SteamID });
            SteamStandIn.Post(new LobbyEnter_t { m_ulSteamIDLobby = id.m_SteamID, m_EChatRoomEnterResponse = 1 });
            return SteamStandIn.NewCall();
        }

        public static SteamAPICall_t JoinLobby(CSteamID lobby)
        {
            uint response = Me.Enter(lobby);
            SteamStandIn.Post(new LobbyEnter_t { m_ulSteamIDLobby = lobby.m_SteamID, m_EChatRoomEnterResponse = response });
            return SteamStandIn.NewCall();
        }

        public static void LeaveLobby(CSteamID lobby) { Me.LeaveLobby(lobby); }

        /// Lists public lobbies with room, in creation order.
        public static SteamAPICall_t RequestLobbyList()
        {
            List<CSteamID> found = SteamStandIn.Lobbies
                .Where(l => l.Type == ELobbyType.k_ELobbyTypePublic && l.Members.Count < l.MaxMembers)
                .Select(l => l.Id).ToList();
            SteamStandIn.Post(new LobbyMatchList_t { m_nLobbiesMatching = (uint)found.Count }, () => SteamStandIn.LastList = found);
            return SteamStandIn.NewCall();
        }

        public static CSteamID GetLobbyByIndex(int iLobby)
        {
            List<CSteamID> list = SteamStandIn.LastList;
            return iLobby >= 0 && iLobby < list.Count ? list[iLobby] : CSteamID.Nil;
        }

        public static bool RequestLobbyData(CSteamID lobby)
        {
            if (!lobby.IsValid()) return false;
            byte found = (byte)(SteamStandIn.FindLobby(lobby) != null ? 1 : 0);
            SteamStandIn.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = lobby.m_SteamID, m_ulSteamIDMember = lobby.m_SteamID, m_bSuccess = found });
            return true;
        }

        public static string GetLobbyData(CSteamID lobby, string key)
        {
            StandInLobby l = SteamStandIn.FindLobby(lobby);
            return l != null && l.Data.TryGetValue(key, out string v) ? v : "";
        }

        public static bool SetLobbyData(CSteamID lobby, string key, string value) { return Me.SetLobbyData(lobby, key, value); }

        public static string GetLobbyMemberData(CSteamID lobby, CSteamID user, string key)
        {
            StandInLobby l = SteamStandIn.FindLobby(lobby);
            return l != null && l.MemberData.TryGetValue(user.m_SteamID, out Dictionary<string, string> d)
                && d.TryGetValue(key, out string v) ? v : "";
        }

        public static void SetLobbyMemberData(CSteamID lobby, string key, string value) { Me.SetMemberData(lobby, key, value); }

        public static int GetNumLobbyMembers(CSteamID lobby)
        {
            StandInLobby l = SteamStandIn.FindLobby(lobby);
            return l == null ? 0 : l.Members.Count;
        }

        /// Members are visible only to members, as in Steam.
        public static CSteamID GetLobbyMemberByIndex(CSteamID lobby, int iMember)
        {
            StandInLobby l = SteamStandIn.FindLobby(lobby);
            if (l == null || !l.Members.Contains(Me) || iMember < 0 || iMember >= l.Members.Count) return CSteamID.Nil;
            return l.Members[iMember].Id;
        }

        public static CSteamID GetLobbyOwner(CSteamID lobby)
        {
            StandInLobby l = SteamStandIn.FindLobby(lobby);
            return l == null ? CSteamID.Nil : l.Owner.Id;
        }

        public static bool SendLobbyChatMsg(CSteamID lobby, byte[] pvMsgBody, int cubMsgBody)
        {
            return Me.SendChat(lobby, pvMsgBody.Take(cubMsgBody).ToArray());
        }

        /// Copies the message into pvData (up to cubData bytes) and returns the bytes copied.
        public static int GetLobbyChatEntry(CSteamID lobby, int iChatID, out CSteamID user, byte[] pvData, int cubData, out EChatEntryType type)
        {
            user = CSteamID.Nil;
            type = EChatEntryType.k_EChatEntryTypeInvalid;
            StandInLobby l = SteamStandIn.FindLobby(lobby);
            if (l == null || !l.Members.Contains(Me) || iChatID < 0 || iChatID >= l.Chat.Count) return 0;
            user = l.Chat[iChatID].user;
            type = EChatEntryType.k_EChatEntryTypeChatMsg;
            int n = Math.Min(cubData, l.Chat[iChatID].body.Length);
            Array.Copy(l.Chat[iChatID].body, pvData, n);
            return n;
        }
    }

    public static class SteamNetworking
    {
        static SteamStandInUser Me { get { return SteamStandIn.LocalUser; } }

        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0)
        {
            // The send type is not passed on, so reliable and unreliable sends behave alike here,
            // unlike Steam, where unreliable packets may be dropped or arrive out of order.
            return Me.Send(steamIDRemote, pubData, (int)cubData, nChannel);
        }

        // Packets wait until the local user has a session with their sender (accepted, or opened by sending).
        static int NextPacket(int channel)
        {
            return Me.Inbox.FindIndex(p => p.channel == channel && Me.Sessions.Contains(p.from.m_SteamID));
        }

        public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0)
        {
            int i = NextPacket(nChannel);
            pcubMsgSize = i < 0 ? 0 : (uint)Me.Inbox[i].data.Length;
            return i >= 0;
        }

        public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0)
        {
            int i = NextPacket(nChannel);
            pcubMsgSize = 0;
            psteamIDRemote = CSteamID.Nil;
            if (i < 0) return false;
            var packet = Me.Inbox[i];
            Me.Inbox.RemoveAt(i);
            pcubMsgSize = Math.Min(cubDest, (uint)packet.data.Length);
            Array.Copy(packet.data, pubDest, (int)pcubMsgSize);
            psteamIDRemote = packet.from;
            return true;
        }

        public static bool AcceptP2PSessionWithUser(CSteamID steamIDRemote)
        {
            if (SteamStandIn.FindUser(steamIDRemote) == null) return false;
            Me.Sessions.Add(steamIDRemote.m_SteamID);
            Me.Requested.Remove(steamIDRemote.m_SteamID);
            return true;
        }

        /// Ends the session; packets still waiting from that user are dropped.
        public static bool CloseP2PSessionWithUser(CSteamID steamIDRemote)
        {
            bool had = Me.Sessions.Remove(steamIDRemote.m_SteamID) | Me.Requested.Remove(steamIDRemote.m_SteamID);
            Me.Inbox.RemoveAll(p => p.from == steamIDRemote);
            return had;
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return SteamStandIn.LocalUser.Id; }

        public static void StartVoiceRecording() { SteamStandIn.Recording = true; }

        public static void StopVoiceRecording()
        {
            SteamStandIn.Recording = false;
            SteamStandIn.Microphone.Clear();
        }

        /// Takes all captured 16-bit little-endian PCM, deflated when compressed voice is wanted.
        public static EVoiceResult GetVoice(bool bWantCompressed, byte[] pDestBuffer, uint cbDestBufferSize, out uint nBytesWritten)
        {
            nBytesWritten = 0;
            if (!SteamStandIn.Recording) return EVoiceResult.k_EVoiceResultNotRecording;
            List<short> mic = SteamStandIn.Microphone;
            if (mic.Count == 0) return EVoiceResult.k_EVoiceResultNoData;
            byte[] pcm = new byte[mic.Count * 2];
            for (int i = 0; i < mic.Count; i++) { pcm[2 * i] = (byte)mic[i]; pcm[2 * i + 1] = (byte)(mic[i] >> 8); }
            byte[] output = pcm;
            // Compressed voice here is Deflate over raw PCM rather than Steam's voice codec, so
            // only this stub's DecompressVoice reads it.
            if (bWantCompressed)
            {
                MemoryStream ms = new MemoryStream();
                using (DeflateStream d = new DeflateStream(ms, CompressionLevel.Optimal, true)) d.Write(pcm, 0, pcm.Length);
                output = ms.ToArray();
            }
            if (output.Length > cbDestBufferSize || output.Length > pDestBuffer.Length) return EVoiceResult.k_EVoiceResultBufferTooSmall;
            mic.Clear();
            Array.Copy(output, pDestBuffer, output.Length);
            nBytesWritten = (uint)output.Length;
            return EVoiceResult.k_EVoiceResultOK;
        }

        /// Inflates GetVoice's output back to PCM; samples keep the rate they were captured at.
        public static EVoiceResult DecompressVoice(byte[] pCompressed, uint cbCompressed, byte[] pDestBuffer, uint cbDestBufferSize, out uint nBytesWritten, uint nDesiredSampleRate)
        {
            // nDesiredSampleRate goes unused, unlike Steam, which outputs the decoded voice at
            // that rate.
            nBytesWritten = 0;
            byte[] pcm;
            try
            {
                MemoryStream ms = new MemoryStream();
                using (DeflateStream d = new DeflateStream(new MemoryStream(pCompressed, 0, (int)cbCompressed), CompressionMode.Decompress)) d.CopyTo(ms);
                pcm = ms.ToArray();
            }
            catch (InvalidDataException)
            {
                return EVoiceResult.k_EVoiceResultDataCorrupted;
            }
            if (pcm.Length > cbDestBufferSize || pcm.Length > pDestBuffer.Length) return EVoiceResult.k_EVoiceResultBufferTooSmall;
            Array.Copy(pcm, pDestBuffer, pcm.Length);
            nBytesWritten = (uint)pcm.Length;
            return EVoiceResult.k_EVoiceResultOK;
        }
    }

    public static class SteamUserStats
    {
        /// For the local user, achievements can be set once this result has been delivered.
        public static SteamAPICall_t RequestUserStats(CSteamID user)
        {
            bool known = SteamStandIn.FindUser(user) != null;
            bool local = user == SteamStandIn.LocalUser.Id;
            SteamStandIn.Post(new UserStatsReceived_t { m_eResult = known ? EResult.k_EResultOK : EResult.k_EResultFail, m_steamIDUser = user },
                () => { if (local) SteamStandIn.StatsLoaded = true; });
            return SteamStandIn.NewCall();
        }

        public static bool SetAchievement(string name)
        {
            if (!SteamStandIn.StatsLoaded) return false;
            if (!SteamStandIn.AchievementsSet.Contains(name)) SteamStandIn.AchievementsSet.Add(name);
            return true;
        }

        /// Stores what was set; each newly stored achievement also raises UserAchievementStored_t.
        public static bool StoreStats()
        {
            if (!SteamStandIn.StatsLoaded) return false;
            SteamStandIn.Post(new UserStatsStored_t { m_eResult = EResult.k_EResultOK });
            foreach (string name in SteamStandIn.AchievementsSet.Where(a => !SteamStandIn.AchievementsStored.Contains(a)).ToList())
            {
                SteamStandIn.AchievementsStored.Add(name);
                SteamStandIn.Post(new UserAchievementStored_t { m_rgchAchievementName = name });
            }
            return true;
        }
    }
}

/*
 * Declares the lobby and messaging backend: the local user's name and ID, lobby settings as
 * read-write properties, calls to create, join, leave and list lobbies, per-member queries, DLC
 * ownership and raw byte sends. Lobby and member IDs are ulong values, and sendData takes a remote
 * member ID, the payload and an unreliable flag.
 */
using System.Collections.Generic;

/// <summary>
/// The lobby and messaging backend NetworkManager talks to; SteamworksSDK is the one in use.
/// </summary>
public interface INetworkSDK
{
    void Init();
    string LocalName { get; }
    ulong LocalId { get; }
    ulong LobbyOwner { get; }
    bool IsLocalOwner { get; }
    bool MyReady { get; }
    bool LobbyPrivacy { get; set; }
    bool ChallengeMode { get; set; }
    bool HintsOn { get; set; }
    bool TimeOn { get; set; }
    int HintsUsed { get; set; }
    float TimeLeft { get; set; }
    int LobbyLevel { get; set; }
    bool GameStarted { get; }

    void CreateLobby(string name);
    void JoinLobby(ulong lobbyId, bool isInvited = false);
    void LeaveLobby();
    void RequestList();
    List<Lobby> GetLobbies();
    Lobby GetLobbyByID(ulong lobbyID);
    List<ulong> GetMembers();
    string GetMemberName(ulong member);
    bool GetMemberVRState(ulong memberId);
    bool GetMemberReady(ulong memberId);
    void SetReady(bool toSet);
    void SetGameStarted(bool toSet);
    bool OwnsDLC(uint dlc, bool prompt = true);
    void ActivateInviteOverlay();
    void sendData(ulong remoteId, byte[] data, bool unreliable);
}

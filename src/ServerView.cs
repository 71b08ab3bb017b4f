/*
 * Shows one lobby's name and member count on two text meshes and answers state queries about it.
 * Each query looks the lobby up again in the NetworkManager by lobbyID, so results reflect the
 * manager's current list.
 */
using UnityEngine;

public class ServerView : MonoBehaviour
{
    public TextMesh nameMesh;
    public TextMesh memberCountMesh;
    ulong lobbyID;

    public ServerView(ulong lobbyID)
    {
        this.lobbyID = lobbyID;
    }
    public ulong LobbyID
    {
        get
        {
            return lobbyID;
        }
        set
        {
            lobbyID = value;
        }
    }

    void Awake()
    {
    }
    // Use this for initialization
    void Start()
    {
        // Clears both texts first, then fills them from the lobby data.
        init();
        updateData();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void joinLobby()
    {
        Singleton<NetworkManager>.instance.JoinLobby(lobbyID, false);
    }
    /// <summary>
    /// Call again after the lobby list changes; the texts are not refreshed automatically.
    /// </summary>
    public void updateData()
    {
        Lobby lob = Singleton<NetworkManager>.instance.GetLobbyByID(lobbyID);
        setName(lob.name);
        setMemberCount(lob.memberCount.ToString());
    }

    void init()
    {
        setName(string.Empty);
        setMemberCount(string.Empty);
    }
    public void setName(string name)
    {
        nameMesh.text = name;
    }
    public void setMemberCount(string count)
    {
        memberCountMesh.text = count;
    }
    public bool inviteOnly()
    {
        Lobby lob = Singleton<NetworkManager>.instance.GetLobbyByID(lobbyID);
        return lob.isPrivate;
    }
    /// <summary>
    /// Reads the same gameStarted flag as gameStarted().
    /// </summary>
    public bool gameStarting()
    {
        Lobby lob = Singleton<NetworkManager>.instance.GetLobbyByID(lobbyID);
        return lob.gameStarted;
    }
    public bool gameStarted()
    {
        Lobby lob = Singleton<NetworkManager>.instance.GetLobbyByID(lobbyID);
        return lob.gameStarted;
    }
}

/*
 * Lists joinable lobbies (not private and not started) as a page of up to four ServerView rows
 * stacked under this object; the up and down buttons move the first shown index by one.
 * updateServerList rebuilds every row on each call. A refresh also recomputes the cached lobby IDs
 * from NetworkManager, while paging reuses the cache. Other buttons create a lobby or load the
 * tutorial scene, and exit quits on a second consecutive click, since every other button resets
 * the confirmation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class LobbyListController : MonoBehaviour
{
    public GameObject ServerPrefab;
    public float indent = 0.25f;
    private List<ServerView> lobbyList;
    [HideInInspector]
    public bool firstExitClick;
    private int lobbyListIndex = 0;
    /// <summary>
    /// Page size: the number of rows shown at once.
    /// </summary>
    private int lobbyListMaxIndex = 4;
    /// <summary>
    /// Cached IDs of joinable lobbies; page indices point into this list.
    /// </summary>
    private List<ulong> validLobbies = new List<ulong>();
    // Start is called before the first frame update
    void Awake()
    {
        lobbyList = new List<ServerView>();
    }
    void Start()
    {
        refreshButton();
    }
    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Passing norefresh true keeps the cached validLobbies, so paging shows the same set the last
    /// refresh found.
    /// </summary>
    public void updateServerList(bool norefresh = false)
    {
        foreach(ServerView row in lobbyList){
            Destroy(row.gameObject);
        }
        lobbyList.Clear();
        List<Lobby> lobbies = Singleton<NetworkManager>.instance.GetLobbies();

        if (!norefresh)
        {
            validLobbies.Clear();
            for (int i = 0; i < lobbies.Count; i++)
            {
                if (isLobbyJoinable(lobbies[i]))
                    validLobbies.Add(lobbies[i].lobbyID);
            }
        }

        // Bounded by both the list size and the page size: with 6 valid lobbies and index 2, rows
        // 2 through 5 are built.
        for (int i = lobbyListIndex; i < Mathf.Min(validLobbies.Count, lobbyListIndex + lobbyListMaxIndex); i++)
        {
            GameObject g = Instantiate(ServerPrefab, transform);
            ServerView lscript = g.GetComponent<ServerView>();
            lscript.LobbyID = validLobbies[i];
            addLobby(lscript);
        }
        
    }

    private bool isLobbyJoinable(Lobby lobby)
    {
        return !lobby.isPrivate && !lobby.gameStarted;
    }

    private void addLobby(ServerView sView)
    {
        // Each row sits one indent higher than the previous one, starting at y 0.75; the third row
        // is at 0.75 + 2*0.25 = 1.25.
        sView.transform.localPosition = new Vector3(0.0f, 0.75f + lobbyList.Count * indent, 1);
        lobbyList.Add(sView);
    }

    public void upButton()
    {
        firstExitClick = false;
        // The highest index leaves a full page: with 6 valid lobbies, the index stops at 2.
        if (lobbyListIndex < validLobbies.Count - lobbyListMaxIndex)
        {
            lobbyListIndex++;
            updateServerList(true);
        }
    }
    public void downButton()
    {
        firstExitClick = false;
        if (lobbyListIndex > 0)
        {
            lobbyListIndex--;
            updateServerList(true);
        }
    }
    public void refreshButton()
    {
        firstExitClick = false;
        // The NetworkManager list is refreshed first, so updateServerList reads the new lobbies
        // from GetLobbies.
        Singleton<NetworkManager>.instance.RefreshList();
        updateServerList();
    }
    public void createButton()
    {
        firstExitClick = false;
        LobbyUIController.switchToLobbyView();
        Singleton<NetworkManager>.instance.CreateLobby();

    }

    public void exitButton()
    {
        // The first click only arms the exit; the next one quits, unless another button cleared
        // the flag in between.
        if (firstExitClick)
            Application.Quit();
        else
            firstExitClick = true;
    }
    public void tutorialButton(){
        Singleton<NetworkManager>.instance.LoadScene(Singleton<NetworkManager>.instance.tutorialScene);
    }

}

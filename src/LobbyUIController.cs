/*
 * Creates two menus as children in Awake, a lobby list and an in-lobby view, with the list shown
 * first. Once localization is ready, it subscribes to lobby-list and lobby-info events. On each
 * event it shows the in-lobby menu or the list, depending on whether NetworkManager reports being
 * in a lobby, and refreshes the menu it shows. The menu references are static so other classes can
 * call the switch methods, and they hold the menus of the last instance whose Awake ran.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LobbyUIController : MonoBehaviour
{
    public GameObject ServerLobbyPrefab;
    public GameObject InLobbyPrefab;

    private static GameObject listLobbyMenu; 
    private static GameObject inLobbyMenu;
    // Start is called before the first frame update
     void Awake()
    {
        // These static fields are overwritten by every instance's Awake.
        listLobbyMenu = Instantiate(ServerLobbyPrefab, transform);
        inLobbyMenu = Instantiate(InLobbyPrefab, transform);

        listLobbyMenu.SetActive(true);
        inLobbyMenu.SetActive(false);


    }

    /// <summary>
    /// Waits one frame at a time until localization is ready, so menu contents are first built with
    /// translations available.
    /// </summary>
    IEnumerator Start()
    {
        while (!Singleton<LocalizationManager>.instance.GetIsReady())
        {
            yield return null;
        }
        Singleton<NetworkManager>.instance.myEvents.OnLobbyListInfo.AddListener(updateLobbyList);
        Singleton<NetworkManager>.instance.myEvents.OnLobbyInfo.AddListener(updateLobbyList);

        updateLobbyList();

    }
    
    void OnDisable()
    {
        // The check skips unsubscribing when no NetworkManager instance exists anymore.
        if(Singleton<NetworkManager>.instance){
            Singleton<NetworkManager>.instance.myEvents.OnLobbyListInfo.RemoveListener(updateLobbyList);
            Singleton<NetworkManager>.instance.myEvents.OnLobbyInfo.RemoveListener(updateLobbyList);
        }
    }

    public void updateLobbyList()
    {
        if (Singleton<NetworkManager>.instance.GetInLobby())
        {
            switchToLobbyView();
            inLobbyMenu.GetComponent<InLobbyController>().updateLobbyMembers();
        }
        else
        {
            switchToServerView();
            // Called without norefresh, so the cached list of joinable lobbies is rebuilt.
            listLobbyMenu.GetComponent<LobbyListController>().updateServerList();
        }
    }

    public static void switchToServerView()
    {
        inLobbyMenu.SetActive(false);
        listLobbyMenu.SetActive(true);
    }

    public static void switchToLobbyView()
    {
        listLobbyMenu.SetActive(false);
        inLobbyMenu.SetActive(true);
    }
}

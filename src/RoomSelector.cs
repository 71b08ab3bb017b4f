/*
 * Drives the room selection menu. Owner-side calls change the room locally and push its build
 * scene id through the NetworkManager; SetRoom applies a received scene id. Both paths end in
 * SpawnRoomDoor, which shows the chosen room's description and detail object, or in ShowRoomMenu
 * when nothing is selected. RoomDescriptions, RoomDetails and RoomIDs are indexed in parallel.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomSelector : Singleton<RoomSelector>
{
    public string[] RoomDescriptions;

    [Tooltip("The id number of the scene in the build order")]
    public int[] RoomIDs;
    public GameObject RoomMenu;
    public GameObject BackButton;
    public GameObject[] RoomDetails;
    GameObject door;
    public Text roomDescription;

    // Set to negative for no selection
    private int currentRoom = -1;

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Only the lobby owner, or a player outside any lobby, may pick. Re-picking the current room
    /// does nothing, so no repeated SetLevel call is sent.
    /// </summary>
    public void SetRoomAndSend(int index)
    {
        if (Singleton<NetworkManager>.instance.IsLocalOwner() || !Singleton<NetworkManager>.instance.GetInLobby())
        {
            if (currentRoom != index)
            {
                currentRoom = index;
                Singleton<NetworkManager>.instance.SetLevel(RoomIDs[index]);
                SpawnRoomDoor();
            }
        }
    }

    /// <summary>
    /// Takes a build scene id, not a menu index, and maps it back by linear search. An id of -1
    /// returns to the menu. An id missing from RoomIDs leaves currentRoom unchanged and redisplays
    /// the previous room.
    /// </summary>
    public void SetRoom(int roomID)
    {
        if(roomID == -1)
        {
            currentRoom = -1;
            ShowRoomMenu();
            return;
        }
        for (int i = 0; i < RoomIDs.Length; i++)
        {
            if(RoomIDs[i] == roomID)
            {
                if(i != currentRoom)
                {
                    // Setting new room, set ready as false
                    Singleton<NetworkManager>.instance.ToggleReady(true);
                }
                currentRoom = i;
                break;
            }
        }
        SpawnRoomDoor();
    }

    void SpawnRoomDoor()
    {
        // Negative means no room is selected, so the menu state is left as it is.
        if (currentRoom < 0)
        {
            return;                                                                        
        }
        // RoomDescriptions holds localization keys, which are resolved here rather than shown
        // directly.
        roomDescription.text = Singleton<LocalizationManager>.instance.GetLocalizedValue(RoomDescriptions[currentRoom]);
        foreach (var i in RoomDetails)
        {
            i.SetActive(false);
        }
        RoomDetails[currentRoom].SetActive(true);
        BackButton.SetActive(true);
        RoomMenu.SetActive(false);
    }
    public void ShowRoomMenuAndSend()
    {

        if (Singleton<NetworkManager>.instance.IsLocalOwner() || !Singleton<NetworkManager>.instance.GetInLobby())
        {
            currentRoom = -1;
            // Sends -1, the same value SetRoom treats as returning to the menu.
            Singleton<NetworkManager>.instance.SetLevel(currentRoom);
            ShowRoomMenu();
        }
    }
    void ShowRoomMenu()
    {
        foreach (var i in RoomDetails)
        {
            i.SetActive(false);
        }
        BackButton.SetActive(false);
        roomDescription.text = string.Empty;
        RoomMenu.SetActive(true);
    }

    public void showStorePage()
    {
        // Requires a selected room: dlcIDs is indexed by the build scene id, not by the menu
        // index.
        uint dlcID = Singleton<NetworkManager>.instance.dlcIDs[RoomIDs[currentRoom]];
        Steamworks.SteamFriends.ActivateGameOverlayToStore(new Steamworks.AppId_t(dlcID), Steamworks.EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
    }

    /// <summary>
    /// Uses Steam's installed-DLC check for the DLC mapped to the current room's scene id; it has
    /// the same requirement that a room be selected.
    /// </summary>
    public bool ownsCurrent()
    {
        uint dlcID = Singleton<NetworkManager>.instance.dlcIDs[RoomIDs[currentRoom]];
        return Steamworks.SteamApps.BIsDlcInstalled(new Steamworks.AppId_t(dlcID));
    }
}

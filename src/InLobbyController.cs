/*
 * Rebuilds the lobby member display and passes lobby button presses to NetworkManager.
 * updateLobbyMembers clears the old member views and spawns one prefab per player ID from
 * PlayerManager, laying them out in a grid. The privacy, challenge, hint and time toggles act only
 * for the lobby owner.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

//Makes changes to the lobbystuffs

public class InLobbyController : MonoBehaviour
{
    public GameObject LobbyMemberPrefab;
    List<MemberView> memberList;
    public float indent = 0.25f;
    public int itemsPerRow = 3;
    public Vector3 initMemberPosition = Vector3.zero;

    // Start is called before the first frame update
    void Start()
    {
        memberList = new List<MemberView>();
    }

    void init()
    {
        // Also covers updateLobbyMembers being called before Start.
        if (memberList == null)
            memberList = new List<MemberView>();

        foreach (MemberView g in GetComponentsInChildren<MemberView>())
        {
            Destroy(g.gameObject);
        }

        // addMember places each view by memberList.Count, so clearing here restarts the layout at
        // slot 0.
        memberList.Clear();
    }
    // Update is called once per frame
    void Update()
    {
    }

    public void updateLobbyMembers()
    {
        init();
        List<ulong> players = PlayerManager.instance.GetPlayers();
        foreach (ulong m in players)
        {
            addMember(m);
        }
    }

    void addMember(ulong memberID)
    {
        GameObject anotherPlayer = Instantiate(LobbyMemberPrefab, transform);
        MemberView memberView = anotherPlayer.GetComponent<MemberView>();
        memberView.MemberID = memberID;
        // Slot n moves down by (n % itemsPerRow) * indent in y and back by 1.5 in z for each full
        // row: with 3 per row and indent 0.25, the fifth member (n = 4) sits 0.25 lower and 1.5
        // back.
        memberView.transform.localPosition = new Vector3(initMemberPosition.x, initMemberPosition.y - ((memberList.Count % itemsPerRow) * indent), initMemberPosition.z - (memberList.Count / itemsPerRow)*1.5f);
        memberList.Add(memberView);
    }

    #region buttonStuffs
    public void readyButton()
    {
        NetworkManager.instance.ToggleReady(false);
    }

    public void leaveButton()
    {
        LobbyUIController.switchToServerView();
        NetworkManager.instance.LeaveLobby();
    }

    public void togglePrivacy()
    {
        // Only the owner changes lobby settings; other players' presses do nothing.
        if (NetworkManager.instance.IsLocalOwner())
        {
            NetworkManager.instance.TogglePrivacy(false);
        }
    }

    public void toggleChallenge()
    {
        if (NetworkManager.instance.IsLocalOwner())
        {
            NetworkManager.instance.ToggleChallengeMode();
        }
    }
    public void toggleHints()
    {
        if (NetworkManager.instance.IsLocalOwner())
        {
            NetworkManager.instance.ToggleHints(false);
        }
    }
    public void toggleTime()
    {
        if (NetworkManager.instance.IsLocalOwner())
        {
            NetworkManager.instance.ToggleTime(false);
        }
    }
    public void invitePrompt()
    {
        NetworkManager.instance.ActivateInviteOverlay();
    }
    #endregion
}

/*
 * Shows one lobby member on two child TextMeshes: the name, prefixed with "Owner: " for the
 * session owner, and an "R" once the member is ready. Awake assigns the meshes only when exactly
 * two are found, the first for the name and the second for the ready mark. Start clears both and
 * fills them for MemberID, so the ID needs to be set before Start runs.
 */
using UnityEngine;

public class MemberView : MonoBehaviour
{
    private TextMesh nameMesh;
	private TextMesh readyMesh;
	
    private ulong memberID;
    public ulong MemberID
    {
        get
        {
            return memberID;
        }
        set
        {
            memberID = value;
        }
    }

    void Awake()
    {
        TextMesh[] meshes = GetComponentsInChildren<TextMesh>();
        if (meshes.Length == 2)
        {
            nameMesh = meshes[0];
			readyMesh = meshes[1];
        }
    }

    void Start()
    {
        init();
        updateData();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void kickPlayer()
    {
        NetworkManager.instance.Kick(memberID);
    }

    private void init()
    {
        SetName(string.Empty);
        SetReady(false);
    }

    public void updateData()
    { 
		ulong owner = NetworkManager.instance.GetOwner();
        if (memberID == owner)
        {
            SetName("Owner: " + PlayerManager.instance.GetMemberName(memberID));
        }
        else
        {
            SetName(PlayerManager.instance.GetMemberName(memberID));
        }

        // This only ever sets the mark, so a member who becomes unready keeps the R until
        // SetReady(false) is called.
        if (PlayerManager.instance.GetMemberReady(memberID))
        {
            SetReady(true);
        }
    }

    public void SetReady(bool ready)
    {
        readyMesh.text = ready ? "R" : string.Empty;
    }

    public void SetName(string name)
    {
        nameMesh.text = name;
    }
}

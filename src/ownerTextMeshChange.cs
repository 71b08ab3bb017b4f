/*
 * Swaps a localized text's key to changeToKey while the local player owns the lobby, and back to
 * the original key otherwise. The check reruns on each lobby-info event.
 */
using UnityEngine;

[RequireComponent(typeof(LocalizedTextMesh))]
public class ownerTextMeshChange : MonoBehaviour {
    public string changeToKey;

    private string defaultValue;
    private LocalizedTextMesh lt;
    private bool isOwnerMode;
    // Use this for initialization
    void Start ()
    {
        lt = GetComponent<LocalizedTextMesh>();
        // Captured before any swap so the original key can be restored.
        defaultValue = lt.key;
        if (Singleton<NetworkManager>.instance)
        {
            // Without a NetworkManager at Start, no listener is added and the text never changes.
            Singleton<NetworkManager>.instance.myEvents.OnLobbyInfo.AddListener(reCheck);
        }
    }
    void reCheck()
    {
        if(Singleton<NetworkManager>.instance && Singleton<NetworkManager>.instance.IsLocalOwner())
        {
            // isOwnerMode makes the refresh happen only when ownership actually flips.
            if(!isOwnerMode)
            {
                lt.key = changeToKey;
                lt.UpdateContents();
                isOwnerMode = true;
            }
        }
        else
        {
            if (isOwnerMode)
            {
                isOwnerMode = false;
                lt.key = defaultValue;
                lt.UpdateContents();
            }
        }
    }
}

using UnityEngine;

//Makes the hint counter in the pause menu work

[RequireComponent(typeof(TextMesh))]
public class HintsUsedUpdater : MonoBehaviour
{
    TextMesh textMesh;

    // Start is called before the first frame update
    void Start()
    {
        textMesh = GetComponent<TextMesh>();
        NetworkManager.instance.myEvents.OnLobbyInfo.AddListener(SetInfo);
        // The one-second delayed call covers the case where lobby info arrived before the listener
        // was added.
        Invoke("SetInfo", 1);
    }

    public void SetInfo()
    {
        textMesh.text = NetworkManager.instance.hintsUsed.ToString();
    }
}

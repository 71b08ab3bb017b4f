/*
 * Shows the network manager's remaining time as text with two decimals and a "mins" suffix,
 * refreshed on every lobby info event and once, one second after start.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class LeftTimeUpdater : MonoBehaviour
{
    private TextMesh textMesh;
    // Start is called before the first frame update
    void Start()
    {
        textMesh = GetComponent<TextMesh>();
        Singleton<NetworkManager>.instance.myEvents.OnLobbyInfo.AddListener(SetInfo);
        Invoke("SetInfo", 1.0f);
    }

    public void SetInfo(){
        // For example, a timeLeft of 3.5 is shown as "3.50mins".
        textMesh.text = Singleton<NetworkManager>.instance.timeLeft.ToString("F2") + "mins";
    }
}

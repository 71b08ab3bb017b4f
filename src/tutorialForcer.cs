using UnityEngine;

/// <summary>
/// Sends a player who has never played the tutorial into it.
/// </summary>
public class tutorialForcer : Singleton<tutorialForcer>
{
    public void tutorialCheck()
    {
        p2pNoLobbyManager manager = Singleton<p2pNoLobbyManager>.instance;
        if (manager && PlayerPrefs.GetInt(tutorialManager.playedKey, 0) == 0)
        {
            manager.LoadScene(manager.tutorialScene);
        }
    }
}

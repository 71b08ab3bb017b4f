using UnityEngine;

/// <summary>
/// Lives in the tutorial scene and records, on leaving it, that the tutorial was played.
/// </summary>
public class tutorialManager : Singleton<tutorialManager>
{
    public const string playedKey = "TutorialPlayed";

    public void exitTutorial()
    {
        PlayerPrefs.SetInt(playedKey, 1);
    }
}

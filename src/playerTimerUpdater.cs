using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Refreshes a TextMesh with the game time every 0.4 s while a GameManager exists.
/// </summary>
public class playerTimerUpdater : MonoBehaviour
{
	// really wish I didn't have to add this class... but the timer isn't add the right size

    TextMesh timerText;
    /// <summary>
    /// Cached so the loop does not allocate a new wait every cycle.
    /// </summary>
    private WaitForSeconds timerWait = new WaitForSeconds(0.4f);

    void Start ()
    {
        if (Singleton<GameManager>.instance)
        {
            timerText = GetComponent<TextMesh>();
            StartCoroutine(updateTimer());
        }
	}
    void OnDestroy()
    {
        StopAllCoroutines();
    }
    public IEnumerator updateTimer()
    {
        // The loop ends when the GameManager is gone; it never runs if none existed at Start.
        while (Singleton<GameManager>.instance)
        {
            yield return timerWait;
            timerText.text = Singleton<GameManager>.instance.getTime();
        }
    }
}

/*
 * Each time it is enabled, shows challenge completion as a percentage in this object's Text, or
 * blanks it outside a challenge.
 */
using UnityEngine;
using UnityEngine.UI;
public class CompletionUpdater : MonoBehaviour
{
    private Text myText;

    private void Awake()
    {
            myText = GetComponent<Text>();
    }

    private void OnEnable()
    {
        // Update the percent complete based on challenge stats
        if (NetworkManager.instance 
            && NetworkManager.instance.isChallenge)
        {
            myText.text = ChallengeManager.instance.localProgress * 100 / ChallengeManager.instance.totalLocks + "%";
        }
        else
        {
            // Clears any percentage left from an earlier enable.
            myText.text = string.Empty;
        }
    }
}

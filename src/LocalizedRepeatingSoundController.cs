using UnityEngine;


/// <summary>
/// Replaces the sibling RepeatingSoundController's SoundsToRepeat with the clip array for the
/// active language, at Awake and again on each LocalizationManager OnChange. A value that isn't a
/// number changes nothing; with no match the clips stay as they were, and with several matches the
/// last one wins.
/// </summary>
public class LocalizedRepeatingSoundController : MonoBehaviour
{
    private RepeatingSoundController myR;

    [System.Serializable]
    public class LocSound
    {
        public LocalizationManager.LangCodes lang_Code;
        public AudioClip[] clips;
    }
    public LocSound[] sounds;

    private string key = "General.ActiveLang";

    void Awake()
    {
        // Fetched before the first UpdateContents, which writes to it immediately.
        myR = GetComponent<RepeatingSoundController>();

        if (Singleton<LocalizationManager>.instance)
        {
            Singleton<LocalizationManager>.instance.myEvents.OnChange.AddListener(UpdateContents);
            UpdateContents();
        }
    }

    void Start()
    {
    }

    public void UpdateContents()
    {
        int activeLang;
        if (!int.TryParse(Singleton<LocalizationManager>.instance.GetLocalizedValue(key), out activeLang))
            return;
        foreach (LocSound l in sounds)
        {
            if ((int)l.lang_Code == activeLang)
            {
                // The array reference itself is assigned, so the controller plays this entry's
                // clips directly.
                myR.SoundsToRepeat = l.clips;
            }
        }
    }

    void OnDestroy()
    {
        if (Singleton<LocalizationManager>.instance)
            Singleton<LocalizationManager>.instance.myEvents.OnChange.RemoveListener(UpdateContents);
    }
}

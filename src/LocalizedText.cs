using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Fills a UI Text with the localized value of key in Start and again on every LocalizationManager
/// OnChange, and makes fully transparent text visible when it is filled.
/// </summary>
public class LocalizedText : MonoBehaviour
{
    public string key;

    private Text text;

    // Start is called before the first frame update
    void Awake()
    {
        // Fetched in Awake, so it is ready before Start's first update.
        text = GetComponent<Text>();
    }

    void Start()
    {
        if (Singleton<LocalizationManager>.instance)
        {
            Singleton<LocalizationManager>.instance.myEvents.OnChange.AddListener(UpdateContents);
            UpdateContents();
        }
    }

    public void UpdateContents()
    {
        text.text = Singleton<LocalizationManager>.instance.GetLocalizedValue(key);
        
        Color color = text.color;
        // Only an alpha of exactly 0 is raised to 1; any other transparency is kept.
        if (color.a == 0)
            color.a = 1;
        text.color = color;
    }

    void OnDestroy()
    {
        if (Singleton<LocalizationManager>.instance)
            Singleton<LocalizationManager>.instance.myEvents.OnChange.RemoveListener(UpdateContents);
    }
}

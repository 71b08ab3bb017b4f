using UnityEngine;


/// <summary>
/// Shows one of several objects by active language. It parses the value under "General.ActiveLang"
/// as an integer, hides all objs, then activates objs[index] from the first rule whose language
/// code number matches. This runs again on each LocalizationManager OnChange.
/// </summary>
public class LocalizedActivator : MonoBehaviour
{
    public GameObject[] objs;

    [System.Serializable]
    public class LocObj {
        public LocalizationManager.LangCodes lang_Code;
        public int index;
    }
    public LocObj[] rules;

    private string key = "General.ActiveLang";

    void Start() {
        // Without a manager instance nothing subscribes, and the objects keep their scene state.
        if(Singleton<LocalizationManager>.instance){
            Singleton<LocalizationManager>.instance.myEvents.OnChange.AddListener(UpdateContents);
            UpdateContents();
        }
    }

    public void UpdateContents() {
        int activeLang;
        // If the value doesn't parse (the missing-text message, for example), it returns before
        // hiding anything, so the current state stays.
        if(!int.TryParse(Singleton<LocalizationManager>.instance.GetLocalizedValue(key), out activeLang))
            return;
        foreach(GameObject g in objs) {
            g.SetActive(false);
        }
        foreach(LocObj l in rules) {
            if((int)l.lang_Code == activeLang) {
                objs[l.index].SetActive(true);
                // The first matching rule wins; with no match, every object stays hidden.
                break;
            }
        }
    }

    void OnDestroy()
    {
        if(Singleton<LocalizationManager>.instance)
            Singleton<LocalizationManager>.instance.myEvents.OnChange.RemoveListener(UpdateContents);
    }
}

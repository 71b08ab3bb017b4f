using UnityEngine;

/// <summary>
/// Swaps this renderer's material for the entry matching the active language number, at Awake and
/// again on each LocalizationManager OnChange. A value that isn't a number changes nothing, and
/// with no matching entry the current material stays.
/// </summary>
public class LocalizedMaterial : MonoBehaviour
{
    private Renderer myR;

    [System.Serializable]
    public class LocMat {
        public LocalizationManager.LangCodes lang_Code;
        public Material mat;
    }
    public LocMat[] materials;

    private string key = "General.ActiveLang";

    private void Awake() {
        // Fetched before UpdateContents runs, since it is used right away.
        myR = GetComponent<Renderer>();
        
        if(Singleton<LocalizationManager>.instance){
            Singleton<LocalizationManager>.instance.myEvents.OnChange.AddListener(UpdateContents);
            UpdateContents();
        }
    }

    void Start()
    {
        
    }

    public void UpdateContents() {
        int activeLang;
        if(!int.TryParse(Singleton<LocalizationManager>.instance.GetLocalizedValue(key), out activeLang))
            return;
        foreach(LocMat m in materials) {
            if((int)m.lang_Code == activeLang) {
                // There is no break, so when several entries share a language the last one wins.
                myR.material = m.mat;
            }
        }
    }

    void OnDestroy()
    {
        if(Singleton<LocalizationManager>.instance)
            Singleton<LocalizationManager>.instance.myEvents.OnChange.RemoveListener(UpdateContents);
    }
}

/*
 * A persistent singleton that loads a JSON file of key/value pairs from StreamingAssets into a
 * dictionary and answers lookups, returning a fixed message for unknown keys. Each load replaces
 * the dictionary, marks the manager ready and fires OnChange so listeners re-read their content.
 * It also shows the buttons object only in the scene at build index 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using UnityEngine.Events;
using System.Collections.Generic;

public class LocalizationManager : Singleton<LocalizationManager>
{
    private Dictionary<string, string> localizedText;

    private string missingTextString = "Localized text not found";

    private bool isReady;

    public string defaultLang;
    public GameObject buttons;
    /// <summary>
    /// Order matters: consumers compare a code's integer value with the number stored under
    /// "General.ActiveLang", so EN is 0, GR is 1 and so on.
    /// </summary>
    public enum LangCodes
    {
        EN,
        GR,
        PL,
        RU,
        CH,
        FR,
        DE,
        IT,
        JP,
        PT,
        SP,
        IW
    };

    [System.Serializable]
    public class Events
    {
        public UnityEvent OnChange;
    }
    public Events myEvents;

    void Awake()
    {
        // Subscribed before the first load, so scene changes are tracked from the start.
        SceneManager.sceneLoaded += sceneLoaded;
        DontDestroyOnLoad(this.gameObject);
        LoadLocalizedText(defaultLang);
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= sceneLoaded;
        base.OnDestroy();
    }

    public void LoadLocalizedText(string fileName)
    {
        // The new dictionary is created before the file check, so a missing file leaves no
        // translations, and every lookup returns the missing-text message.
        localizedText = new Dictionary<string, string>();
        string filePath = Path.Combine(Application.streamingAssetsPath, fileName);

        if (File.Exists(filePath))
        {
            string dataAsJson = File.ReadAllText(filePath);
            LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(dataAsJson);

            for (int i = 0; i < loadedData.items.Length; i++)
            {
                // Dictionary.Add throws on a repeated key, which would stop the load before
                // isReady and OnChange are set.
                localizedText.Add(loadedData.items[i].key, loadedData.items[i].value);
            }
        }
        else
        {
            Debug.LogError("Cannot find file!");
        }
        // Set, and OnChange fired, even when the file was not found.
        isReady = true;
        myEvents.OnChange.Invoke();
    }

    public string GetLocalizedValue(string key)
    {
        string result = missingTextString;
        if (localizedText.ContainsKey(key))
        {
            result = localizedText[key];
        }

        return result;
    }

    void sceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.buildIndex == 0)
        {
            buttons.SetActive(true);
        }
        else
        {
            buttons.SetActive(false);
        }
    }

    public bool GetIsReady()
    {
        return isReady;
    }
}

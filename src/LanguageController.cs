/*
 * Lets the player step through languages and remembers the choice in PlayerPrefs under "Lang".
 * LangNames and LangCodes are parallel arrays indexed by currentLang; every change loads that code
 * into LocalizationManager and shows the matching name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Controls the language selection menu.

[RequireComponent(typeof(TextMesh))]
public class LanguageController : MonoBehaviour
{
    TextMesh text;
    private int currentLang;
    public string[] LangNames;
    public string[] LangCodes;

    void Start()
    {
        text = GetComponent<TextMesh>();
        StartCoroutine(setLang());
    }

    IEnumerator setLang()
    {
        // The saved choice is restored at the end of the first frame rather than inside Start.
        yield return new WaitForEndOfFrame();

        // With no saved key, currentLang stays 0 and the text is left as set in the scene.
        if (PlayerPrefs.HasKey("Lang"))
        {
            currentLang = PlayerPrefs.GetInt("Lang");
            LocalizationManager.instance.LoadLocalizedText(LangCodes[currentLang]);
            text.text = LangNames[currentLang];
        }
    }

    public void Next()
    {
        // Stops at either end instead of wrapping around.
        if (currentLang < LangNames.Length-1)
        {
            currentLang++;
            LocalizationManager.instance.LoadLocalizedText(LangCodes[currentLang]);
            text.text = LangNames[currentLang];
            PlayerPrefs.SetInt("Lang", currentLang);
        }
    }
    public void Prev()
    {
        if (currentLang > 0)
        {
            currentLang--;
            LocalizationManager.instance.LoadLocalizedText(LangCodes[currentLang]);
            text.text = LangNames[currentLang];
            PlayerPrefs.SetInt("Lang", currentLang);
        }
    }
}

/*
 * Toggles the enabled state of a dpadTurner component on a parent each time it is used, and shows
 * ON or OFF to match. The label comes from the LocalizationManager keys onText and offText when a
 * manager exists, and from fixed English words otherwise.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


public class VRturnerButton : OptionsButton
{
    private dpadTurner myScript;

    public string onText = "Options.ON";
    public string offText = "Options.OFF";

    public override void Start()
    {
        base.Start();
        // Without such a parent the label keeps its default text, and Use does nothing beyond the
        // base call.
        myScript = GetComponentInParent<dpadTurner>();
        if (myScript)
        {
            if (myScript.enabled)
            {
                ShowOn();
            }
            else
            {
                ShowOff();
            }
        }
    }
    public override void Use()
    {
        if (myScript)
        {
            // The label is rewritten right after the flip, so it tracks the component's new state.
            if (myScript.enabled)
            {
                myScript.enabled = false;
                ShowOff();
            }
            else
            {
                myScript.enabled = true;
                ShowOn();
            }
        }
        base.Use();
    }
    private void ShowOn()
    {
        if (myText)
        {
            if (LocalizationManager.instance)
            {
                myText.text = LocalizationManager.instance.GetLocalizedValue(onText);
            }
            else
            {
                myText.text = "ON";
            }
        }
    }
    private void ShowOff()
    {
        if (myText)
        {
            if (LocalizationManager.instance)
            {
                myText.text = LocalizationManager.instance.GetLocalizedValue(offText);
            }
            else
            {
                myText.text = "OFF";
            }
        }
    }
}

/*
 * Switches between fullscreen and windowed display. The button label always names the mode a press
 * would switch to. The label text comes from the localization manager when one exists, otherwise
 * from a built-in English string.
 */
using UnityEngine;

public class FullscreenButton : OptionsButton
{
    public string fullscreenText = "Options.Game.Fullscreen";
    public string windowedText = "Options.Game.Windowed";

    /// <summary>
    /// Mirrors Screen.fullScreen; Start reads the real value so the first press flips from the
    /// actual state rather than from the default true.
    /// </summary>
    bool full = true;

    public override void Start()
    {
        base.Start();
        full = Screen.fullScreen;
        // In fullscreen the label shows the windowed text, because a press would switch to
        // windowed; Use keeps the same pairing after each flip.
        if(full)
        {
            ShowWindow();
        }
        else
        {
            ShowFull();
        }
    }

    public override void Use()
    {
        full = !full;
        Screen.fullScreen = full;
        if(!full)
        {
            ShowFull();
        }
        else
        {
            ShowWindow();
        }
        base.Use();
    }

    private void ShowFull()
    {
        if (myText)
        {
            if (Singleton<LocalizationManager>.instance)
            {
                myText.text = Singleton<LocalizationManager>.instance.GetLocalizedValue(fullscreenText);
            }
            else
            {
                myText.text = "Fullscreen";
            }
        }
    }
    private void ShowWindow()
    {
        if (myText)
        {
            if (Singleton<LocalizationManager>.instance)
            {
                myText.text = Singleton<LocalizationManager>.instance.GetLocalizedValue(windowedText);
            }
            else
            {
                myText.text = "Windowed";
            }
        }
    }
}

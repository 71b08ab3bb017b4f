/*
 * Microphone toggle that flips the network manager's voice setting. The button label names the
 * action a press would take next. It uses localized text when a localization manager exists and
 * English fallbacks otherwise.
 */
using UnityEngine;

public class MuteMicButton : OptionsButton
{
    public string muteText = "Options.Mute";
    public string unmuteText = "Options.Unmute";
    public override void Start()
    {
        base.Start();
        // Without a network manager Start leaves the label as it is, and Use only calls base.Use.
        if(Singleton<NetworkManager>.instance)
        {
            if(Singleton<NetworkManager>.instance.voice)
            {
                ShowUnMute();
            }
            else
            {
                ShowMute();
            }
        }
    }

    public override void Use()
    {
        if (Singleton<NetworkManager>.instance)
        {
            // The label is chosen from voice as read after toggleVoice, so it reflects the new
            // state rather than the one before the press.
            Singleton<NetworkManager>.instance.toggleVoice();
            if (Singleton<NetworkManager>.instance.voice)
            {
                ShowUnMute();
            }
            else
            {
                ShowMute();
            }
        }
        base.Use();
    }

    /// <summary>
    /// Used while voice is off, so it shows the unmute text. ShowUnMute does the reverse and shows
    /// the mute text.
    /// </summary>
    private void ShowMute()
    {
        if (myText)
        {
            if (Singleton<LocalizationManager>.instance)
            {
                myText.text = Singleton<LocalizationManager>.instance.GetLocalizedValue(unmuteText);
            }
            else
            {
                myText.text = "Unmute Mic";
            }
        }
    }

    private void ShowUnMute()
    {
        if (myText)
        {
            if (Singleton<LocalizationManager>.instance)
            {
                myText.text = Singleton<LocalizationManager>.instance.GetLocalizedValue(muteText);
            }
            else
            {
                myText.text = "Mute Mic";
            }
        }
    }
}

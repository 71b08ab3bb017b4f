/*
 * Steps through Screen.resolutions by index, applies the chosen mode and writes "width x height"
 * into the label itself instead of calling the base update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class ResolutionSlider : OptionsSlider
{
    private int currentResolution;
    public bool fullscreen = true;

    public override void Start()
    {
        Resolution[] resolutions = Screen.resolutions;
        minValue = 0;
        maxValue = resolutions.Length - 1;

        for (int i = 0; i < resolutions.Length; i++)
        {
            if (Screen.height == resolutions[i].height && Screen.width == resolutions[i].width)
            {
                // currentResolution is set before valueChanged, so that call applies nothing; the
                // label is set a few lines below.
                currentResolution = i;
                value = i;
                valueChanged();
                fullscreen = Screen.fullScreen;
                valueText.text = Screen.width.ToString() + " x " + Screen.height.ToString();
                break;
            }
        }
    }

    public override void valueChanged()
    {
        if (value != currentResolution)
        {
            // The window's fullscreen state at the moment of change is kept.
            fullscreen = Screen.fullScreen;
            currentResolution = value;
            // If no mode matched in Start, the range still covers every index, and each step
            // applies the mode at the new index.
            Resolution resolution = Screen.resolutions[currentResolution];
            Screen.SetResolution(resolution.width, resolution.height, fullscreen);
            valueText.text = resolution.width.ToString() + " x " + resolution.height.ToString();
        }
    }



}

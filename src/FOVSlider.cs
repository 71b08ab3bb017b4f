/*
 * Keeps the main camera's field of view in step with the slider and saves the value under "FOV" in
 * PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class FOVSlider : OptionsSlider
{
    private FirstPersonController fpc;
    public override void Start()
    {
        fpc = GetComponentInParent<FirstPersonController>();
        int intPrefs = PlayerPrefs.GetInt("FOV", -1);
        // -1 means nothing is stored yet, so the slider's start value is saved and is not applied.
        if (intPrefs == -1)
        {
            PlayerPrefs.SetInt("FOV", value);
            return;
        }
        value = intPrefs;
        valueChanged();
    }

    public override void valueChanged()
    {
        if (fpc)
        {
            Camera.main.fieldOfView = value;
            PlayerPrefs.SetInt("FOV", value);
        }
        base.valueChanged();
    }
}

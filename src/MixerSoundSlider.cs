/*
 * Drives an AudioMixer exposed parameter from the slider and stores the slider value in
 * PlayerPrefs under the parameter's own name. Init reads the mixer's current level as the
 * full-volume reference, and OnDestroy restores that level.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.Networking;

public class MixerSoundSlider : OptionsSlider
{
    public AudioMixer myMixer;

    public string floatName = "mainMaster";

    float defaultValue;

    /// <summary>
    /// Setup lives in Init rather than Start, so it runs when the containing menu initialises its
    /// children.
    /// </summary>
    public override void Init()
    {
        base.Init();
        myMixer.GetFloat(floatName, out defaultValue);
        int intPrefs = PlayerPrefs.GetInt(floatName, -1);
        if (intPrefs == -1)
        {
            PlayerPrefs.SetInt(floatName, value);
            return;
        }
        value = intPrefs;
        valueChanged();
    }

    public override void Start()
    {
    }

    public override void valueChanged()
    {
        setMixer();
        base.valueChanged();
    }

    private void setMixer()
    {
        // Percent divides value by the span without subtracting minValue; with min 0 and max 10,
        // value 5 gives 50.
        float percent = (float)value / (maxValue - minValue) * 100.0f;
        if (percent < 0.0f)
        {
            percent = 0.0f;
        }
        else if (percent > 100.0f)
        {
            percent = 100.0f;
        }
        // 100 percent yields the reference level and 0 percent yields -60; a reference of 0 at 50
        // percent gives -30.
        myMixer.SetFloat(floatName, defaultValue - (60.0f + defaultValue) * (1 - (percent / 100.0f)));
        if (SoundOptionsHelper.instance)
        {
            SoundOptionsHelper.instance.Master.SetFloat(floatName, defaultValue - (60.0f + defaultValue) * (1 - (percent / 100.0f)));
        }
        PlayerPrefs.SetInt(floatName, value);
    }

    private void OnDestroy()
    {
        myMixer.SetFloat(floatName, defaultValue);
    }
}

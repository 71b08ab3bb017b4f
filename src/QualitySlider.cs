/*
 * Ties the slider to the Unity quality level, starting from the level currently active.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class QualitySlider : OptionsSlider
{
    public override void Start()
    {
        int level = QualitySettings.GetQualityLevel();
        if (level != value)
        {
            value = level;
            Debug.Log(value);
            valueChanged();
        }
    }

    public override void valueChanged()
    {
        if (value != QualitySettings.GetQualityLevel())
        {
            // Changing the level also sets anti-aliasing, so the current setting is saved and put
            // back around the change.
            int tempAA = QualitySettings.antiAliasing;
            QualitySettings.SetQualityLevel(value, true);
            QualitySettings.antiAliasing = tempAA;
        }
        
        base.valueChanged();

    }

}

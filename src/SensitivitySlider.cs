/*
 * Converts the slider into a look sensitivity on the parent FirstPersonController and stores the
 * value under "Sensitivity".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class SensitivitySlider : OptionsSlider
{
    private FirstPersonController fpc;
    public override void Start()
    {
        fpc = GetComponentInParent<FirstPersonController>();
        int intPrefs = PlayerPrefs.GetInt("Sensitivity", -1);
        
        if (intPrefs != -1)
        {
            value = intPrefs;
            valueChanged();
        }
        else
        {
            PlayerPrefs.SetInt("Sensitivity", value);
        }
    }

    public override void valueChanged()
    {
        if (fpc)
        {
            // The midpoint of the range maps to 1; with min 0 and max 10, value 5 gives 1 and
            // value 10 gives 2.
            float calcValue = value / ((maxValue - minValue) / 2);
            fpc.setSensitivity(calcValue);
            PlayerPrefs.SetInt("Sensitivity", value);
        }
        

        base.valueChanged();
    }
}

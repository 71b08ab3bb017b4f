/*
 * Maps the slider to the anti-aliasing mode of the post-process layer on the main camera, and
 * persists the choice under "SMAA" with a default of 3.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;

public class MSAASlider : OptionsSlider
{
    private PostProcessLayer ppl;
    public override void Start()
    {
        ppl = Camera.main.GetComponentInChildren<PostProcessLayer>();
        
        int intPrefs = PlayerPrefs.GetInt("SMAA", 3);
        // The setting is applied only when the stored level differs from the start value;
        // otherwise the layer keeps its configured mode.
        if (intPrefs != value)
        {
            value = intPrefs;
            valueChanged();
        }
    }

    public override void valueChanged()
    {
        if (value == 3)
        {
            ppl.antialiasingMode = PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
            ppl.subpixelMorphologicalAntialiasing.quality = SubpixelMorphologicalAntialiasing.Quality.High;
        }
        else if (value == 2)
        {
            ppl.antialiasingMode = PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
            ppl.subpixelMorphologicalAntialiasing.quality = SubpixelMorphologicalAntialiasing.Quality.Medium;
        }
        else if (value == 0)
        {
            ppl.antialiasingMode = PostProcessLayer.Antialiasing.None;
        }
        else
        {
            // Any other value, such as 1, falls through to low-quality SMAA.
            ppl.antialiasingMode = PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
            ppl.subpixelMorphologicalAntialiasing.quality = SubpixelMorphologicalAntialiasing.Quality.Low;
        }
        // The value is saved after every change, including the one made from Start.
        PlayerPrefs.SetInt("SMAA", value);
        base.valueChanged();
    }
}

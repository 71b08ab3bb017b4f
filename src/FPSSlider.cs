/*
 * Maps the slider position to an entry in framerates and applies it as the application's target
 * frame rate, only when a FirstPersonController is found among the parents.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FPSSlider : OptionsSlider
{
    FirstPersonController fpc;

    public int[] framerates;

    public override void Start()
    {
        fpc = GetComponentInParent<FirstPersonController>();
        // Slider positions index framerates directly, so it needs an entry for every position.
        if (fpc)
            Application.targetFrameRate = framerates[startValue];
    }

    public override void valueChanged()
    {
        if (fpc)
            Application.targetFrameRate = framerates[value];

        base.valueChanged();
    }
}

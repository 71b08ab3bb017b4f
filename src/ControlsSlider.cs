/*
 * Swaps the shown sprite to the images entry at the slider's value, then refreshes the label.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ControlsSlider : OptionsSlider
{
    public Sprite[] images;
    public Image myImg;

    public override void Start()
    {
    }

    public override void valueChanged()
    {
        myImg.sprite = images[value];
        base.valueChanged();
    }
}

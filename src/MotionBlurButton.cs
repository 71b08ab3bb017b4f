/*
 * Options button that toggles motion blur and stores the setting in PlayerPrefs under "motionBlur"
 * as 1 or 0, defaulting to on. The current state is shown on its text.
 */
using UnityEngine;
using UnityEngine.Events;
using VRTK;

public class MotionBlurButton : OptionsButton
{
    bool blurOn = true;

    public override void Init()
    {
        base.Init();

        blurOn = PlayerPrefs.GetInt("motionBlur", 1) == 1;

        if (blurOn)
        {
            ShowOn();
        }
        else
        {
            ShowOff();
        }
    }

    public override void Start()
    {
		base.Start();
    }

    public override void Use()
    {
        // The new value is saved at once by ShowOn or ShowOff, before the base Use runs.
        blurOn = !blurOn;
        if (blurOn)
        {
            ShowOn();
        }
        else
        {
            ShowOff();
        }
        //localizatio sets text we need to override that;
        base.Use();
    }

    void ShowOn()
    {
        PlayerPrefs.SetInt("motionBlur", 1);
        if (myText)
        {
            myText.text = "Motion Blur ON";
        }
    }
    void ShowOff()
    {
        PlayerPrefs.SetInt("motionBlur", 0);
        if (myText)
        {
            myText.text = "Motion Blur OFF";
        }
    }
}

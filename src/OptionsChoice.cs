using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of an OptionsSubMenu: a slider stepped by sliderLeft/Right, a sub-menu opened
/// through getSubMenu, or a button clicked by pressButton. It takes input only while awake.
/// </summary>
public class OptionsChoice : MonoBehaviour
{
    public bool isSlider;
    public bool isSubMenu;
    public bool isButton;
    public Slider slider;
    public float step = 1f;
    public OptionsSubMenu subMenu;
    public Button button;
    private bool awake;

    public void wakeUp()
    {
        awake = true;
    }

    public void sleep()
    {
        awake = false;
    }

    public void sliderLeft()
    {
        if (awake && slider)
        {
            slider.value = Mathf.Max(slider.value - step, slider.minValue);
        }
    }

    public void sliderRight()
    {
        if (awake && slider)
        {
            slider.value = Mathf.Min(slider.value + step, slider.maxValue);
        }
    }

    public OptionsSubMenu getSubMenu()
    {
        return subMenu;
    }

    public void pressButton()
    {
        if (awake && button)
        {
            button.onClick.Invoke();
        }
    }
}

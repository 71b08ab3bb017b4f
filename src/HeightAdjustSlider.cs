using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// VR height offset: each step moves the play area 0.05 units, with 5 as the neutral step. For
/// example, a value of 7 gives a heightAdjust of +0.1.
/// </summary>
public class HeightAdjustSlider : OptionsSlider
{
    private GameObject parent;
    private float lastValue = 5;
    private float multiplier = 0.05f;

    public override void Start()
    {
        SteamVR_PlayArea tempScript = GetComponentInParent<SteamVR_PlayArea>();
        if (tempScript)
        {
            parent = tempScript.gameObject;
        }
        lastValue = value;
        if (NetworkManager.instance)
        {
            NetworkManager.instance.heightAdjust = (lastValue - 5) * multiplier;
        }
    }

    public override void valueChanged()
    {

        // Outside VR the value is neither applied nor recorded, and lastValue stays stale.
        if (NetworkManager.instance && NetworkManager.instance.isVR)
        {
            int val = value;
            // Moves by the difference from the last applied value, so the offsets add up on the
            // existing play-area height.
            float calced = (val - lastValue) * multiplier;
            Vector3 newPos = parent.transform.position;
            newPos.y += calced;
            parent.transform.position = newPos;
            lastValue = value;
            NetworkManager.instance.heightAdjust = (lastValue - 5) * multiplier;
        }
        base.valueChanged();
    }
}

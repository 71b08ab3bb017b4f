/*
 * Raises or lowers the VR play area as the slider moves, and publishes the total offset from the
 * midpoint 5 to NetworkManager.heightAdjust.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeightAdjustSlider : OptionsSlider
{
    private GameObject parent;
    private float lastValue = 5;
    private float multiplier = 0.05f;

    public override void Start()
    {
        SteamVR_PlayArea playArea = GetComponentInParent<SteamVR_PlayArea>();
        if (playArea)
        {
            parent = playArea.gameObject;
        }
        lastValue = value;
        if (NetworkManager.instance)
        {
            NetworkManager.instance.heightAdjust = (lastValue - 5) * multiplier;
        }
    }

    public override void valueChanged()
    {

        if (NetworkManager.instance && NetworkManager.instance.isVR)
        {
            // Only the change since the last step is applied, so the rig moves by deltas; going
            // from 5 to 7 lifts it by 2 * 0.05 = 0.1.
            float offset = (value - lastValue) * multiplier;
            Vector3 newPos = parent.transform.position;
            newPos.y += offset;
            parent.transform.position = newPos;
            lastValue = value;
            NetworkManager.instance.heightAdjust = (lastValue - 5) * multiplier;
        }
        base.valueChanged();
    }
}

using UnityEngine;

/// <summary>
/// Adds nothing yet to the SoundController start-up.
/// </summary>
public class CashRegisterSoundController : SoundController
{
    public override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update ()
    {
    }
}

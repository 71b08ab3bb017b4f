/*
 * Exit option: a press goes through the parent options menu's Setanduse and then subscribes to its
 * warning box, so the application quits only when that warning is confirmed.
 */
using UnityEngine;

public class ExitButton : OptionsButton
{
    private OptionsMenu om;

    private bool working = false;

    public override void Start()
    {
        om = GetComponentInParent<OptionsMenu>();
    }

    public override void Use()
    {
        // The working flag stops later presses from calling Setanduse and subscribing again while
        // a warning is open; Cancel, ActuallyExit and Sleep clear it.
        if (!working)
        {
            working = true;
            om.Setanduse(-1, true);
            om.warningBoxEvents.WarningConfirm.AddListener(ActuallyExit);
            om.warningBoxEvents.WarningCancel.AddListener(Cancel);
        }
        base.Use();
    }

    public void Cancel()
    {
        working = false;
    }

    public void ActuallyExit()
    {
        Application.Quit();
        working = false;
    }

    public override void Sleep()
    {
        working = false;
        base.Sleep();
    }
}

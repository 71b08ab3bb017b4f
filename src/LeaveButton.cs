/*
 * Leave-game option that asks for confirmation through the parent options menu's warning box. On
 * confirm it exits any running tutorial. Then the lobby owner marks the game as not started, while
 * any other player leaves the lobby.
 */
using UnityEngine;

public class LeaveButton : OptionsButton
{
    private OptionsMenu om;

    private bool working = false;

    public override void Start()
    {
        om = GetComponentInParent<OptionsMenu>();
    }

    public override void Use()
    {
        // While working is set, repeat presses do not subscribe again; confirming, cancelling or
        // Sleep clear it.
        if (!working)
        {
            working = true;
            om.Setanduse(-1, true);
            om.warningBoxEvents.WarningConfirm.AddListener(ActuallyUse);
            om.warningBoxEvents.WarningCancel.AddListener(Cancel);
        }
        base.Use();
    }

    public void ActuallyUse()
    {
        if(Singleton<tutorialManager>.instance)
        {
            Singleton<tutorialManager>.instance.exitTutorial();
        }
        // Ownership decides the path: the owner keeps the lobby and only resets gameStarted, and a
        // non-owner leaves outright.
        if (Singleton<NetworkManager>.instance.IsLocalOwner())
        {
            Singleton<NetworkManager>.instance.SetGameStarted(false);
        }
        else
        {
            Singleton<NetworkManager>.instance.LeaveLobby();
        }
        working = false;
    }

    public void Cancel()
    {
        working = false;
    }

    public override void Sleep()
    {
        working = false;
        base.Sleep();
    }
}

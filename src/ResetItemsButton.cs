/*
 * Lets the lobby owner reset every connected networked object whose VRTK interactable is marked
 * dirty, then logs how many were reset. On a client that is not the owner nothing is reset, and
 * the log reports 0.
 */
using UnityEngine;

public class ResetItemsButton : OptionsButton
{
    public override void Start()
    {
    }

    public override void Use()
    {
        int reloaded = 0;
        VRTK.VRTK_InteractableObject cur = null;
        if (Singleton<NetworkManager>.instance.IsLocalOwner())
        {
            
            // Null entries and objects without a VRTK interactable component are skipped; clean
            // objects are left alone and not counted.
            foreach(networkObject netObj in Singleton<NetworkManager>.instance.connectedObjects)
            {
                if(netObj != null)
                {
                    cur = netObj.GetComponent<VRTK.VRTK_InteractableObject>();
                    if (cur != null)
                    {
                        if (cur.isDirty)
                        {
                            // Each reset adds one to reloaded; for example, two dirty objects
                            // among five give "2 objects were reset".
                            cur.forceReset(false);
                            reloaded += 1;
                        }
                        cur = null;
                    }
                }
            }
        }
        Debug.LogWarning(reloaded.ToString() + " objects were reset");
        base.Use();
    }
}

// Stand-in for SteamVR (plugin not available here): no headset, so `active` is false unless the host
// sets it; SafeDispose shuts it down. SteamVR_PlayArea is a plain marker of the VR rig.
using UnityEngine;

public class SteamVR
{
    public static bool active { get; set; }
    public static bool disposed { get; private set; }

    public static void SafeDispose()
    {
        active = false;
        disposed = true;
    }
}

public class SteamVR_PlayArea : MonoBehaviour { }

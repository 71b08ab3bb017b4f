// Stand-in for Unity's XRSettings (engine not available here): VR on at start, as a VR build; no device is loaded.
namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; } = true;
    }
}

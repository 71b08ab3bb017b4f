// Stand-in for VRTK's teleporter and headset fade (library not available here): allowArea builds the
// nav mesh area mask a teleport may land on; the fade runs its alpha over game time.
using UnityEngine;
using UnityEngine.AI;

namespace VRTK
{
    public class VRTK_BasicTeleport : MonoBehaviour
    {
        public int navMeshAreaMask = 1;

        public void allowArea(string name)
        {
            int id = NavMesh.GetAreaFromName(name);
            if (id >= 0) navMeshAreaMask |= 1 << id;
        }
    }

    public class VRTK_HeadsetFade : MonoBehaviour
    {
        public Color fadeColor;
        float fromAlpha, toAlpha, startTime, duration;

        public float CurrentAlpha
        {
            get
            {
                if (duration <= 0f) return toAlpha;
                return Mathf.Lerp(fromAlpha, toAlpha, Mathf.Clamp01((Time.time - startTime) / duration));
            }
        }

        public void Fade(Color color, float duration) { fadeColor = color; Begin(1f, duration); }
        public void Unfade(float duration) { Begin(0f, duration); }
        public bool IsTransitioning() { return duration > 0f && Time.time < startTime + duration; }

        void Begin(float target, float d)
        {
            fromAlpha = CurrentAlpha;
            toAlpha = target;
            startTime = Time.time;
            duration = d;
        }
    }
}

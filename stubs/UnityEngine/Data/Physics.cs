// Stand-in for Unity's physics queries (engine not available here): rays against enabled colliders'
// world bounds (axis-aligned), nearest hit, layer masks honoured; a ray starting inside a collider misses it.
// No simulation: triggers and collisions are sent by the host as SendMessage.
using System;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        public static bool queriesHitTriggers = true;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, null);

        internal static bool Cast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask, GameObject ignore)
        {
            hit = default;
            if (ray.direction.sqrMagnitude == 0f) return false;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if ((c.isTrigger && !queriesHitTriggers) || (ignore != null && c.gameObject == ignore)) continue;
                if (!c.bounds.Slab(ray, out float t, out int axis) || t < 0 || t > best) continue;
                Vector3 n = Vector3.zero;
                if (axis >= 0) n[axis] = ray.direction[axis] > 0 ? -1f : 1f;
                hit = new RaycastHit { point = ray.GetPoint(t), normal = n, distance = t, collider = c };
                best = t;
                found = true;
            }
            return found;
        }
    }
}

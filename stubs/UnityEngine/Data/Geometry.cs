// Stand-in for Unity's Ray, Bounds and LayerMask (engine not available here).
using System;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 dir;
        public Vector3 origin;
        public Vector3 direction { get => dir; set => dir = value.normalized; }

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + dir * distance;
    }

    [Serializable]
    public struct Bounds
    {
        public Vector3 center, extents;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public void Encapsulate(Vector3 p)
        {
            Vector3 lo = Vector3.Min(min, p), hi = Vector3.Max(max, p);
            center = (lo + hi) * 0.5f; extents = (hi - lo) * 0.5f;
        }

        // Slab test: entry distance (negative when the origin is inside) and the axis entered through.
        internal bool Slab(Ray ray, out float tEnter, out int axis)
        {
            float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
            axis = -1;
            Vector3 lo = min, hi = max;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-12f)
                {
                    if (o < lo[i] || o > hi[i]) { tEnter = 0; return false; }
                    continue;
                }
                float a = (lo[i] - o) / d, b = (hi[i] - o) / d;
                if (a > b) { float t = a; a = b; b = t; }
                if (a > t0) { t0 = a; axis = i; }
                if (b < t1) t1 = b;
            }
            tEnter = t0;
            return t0 <= t1 && t1 >= 0;
        }
    }

    [Serializable]
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }
}

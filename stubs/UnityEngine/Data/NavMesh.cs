// Stand-in for Unity's NavMesh queries (engine not available here): one endless walkable plane at
// NavMesh.PlaneHeight; the host marks xz rectangles as named areas (a later region wins where they overlap);
// elsewhere the area is "Walkable" (0).
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position, normal;
        public float distance;
        public int mask;
        public bool hit;
    }

    public static class NavMesh
    {
        public static float PlaneHeight;

        static readonly List<string> areaNames = new List<string> { "Walkable", "Not Walkable", "Jump" };
        static readonly List<(int area, Rect region)> regions = new List<(int, Rect)>();

        // Host: marks an xz region (Rect x = world x, Rect y = world z) as the named area, adding the name if new.
        public static void SetArea(string name, Rect xzRegion)
        {
            int a = areaNames.IndexOf(name);
            if (a < 0) { a = areaNames.Count; areaNames.Add(name); }
            regions.Add((a, xzRegion));
        }

        // Host: back to a plain walkable plane at height 0.
        public static void ClearAreas()
        {
            regions.Clear();
            areaNames.RemoveRange(3, areaNames.Count - 3);
            PlaneHeight = 0f;
        }

        public static int GetAreaFromName(string areaName) => areaNames.IndexOf(areaName);

        static int AreaAt(float x, float z)
        {
            for (int i = regions.Count - 1; i >= 0; i--)
                if (regions[i].region.Contains(new Vector2(x, z))) return regions[i].area;
            return 0;
        }

        // Nearest point on the plane within maxDistance whose area is in areaMask.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            var p = new Vector2(sourcePosition.x, sourcePosition.z);
            var candidates = new List<Vector2> { p };
            const float e = 1e-4f;
            foreach (var (_, r) in regions)
            {
                candidates.Add(new Vector2(Mathf.Clamp(p.x, r.xMin, r.xMax - e), Mathf.Clamp(p.y, r.yMin, r.yMax - e)));
                if (!r.Contains(p)) continue;
                candidates.Add(new Vector2(r.xMin - e, p.y));
                candidates.Add(new Vector2(r.xMax, p.y));
                candidates.Add(new Vector2(p.x, r.yMin - e));
                candidates.Add(new Vector2(p.x, r.yMax));
            }
            float dy = sourcePosition.y - PlaneHeight, best = float.MaxValue;
            foreach (Vector2 c in candidates)
            {
                int area = AreaAt(c.x, c.y);
                if ((areaMask & (1 << area)) == 0) continue;
                float d = (float)Math.Sqrt((c - p).sqrMagnitude + dy * dy);
                if (d > maxDistance || d >= best) continue;
                best = d;
                hit = new NavMeshHit { position = new Vector3(c.x, PlaneHeight, c.y), normal = Vector3.up, distance = d, mask = 1 << area, hit = true };
            }
            return hit.hit;
        }
    }
}

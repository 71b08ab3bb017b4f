// Stand-in for Unity's Collider family, Rigidbody and Collision (engine not available here): shapes give
// world bounds for Physics.Raycast; Rigidbody holds its state (no simulation).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        // World axis-aligned box around the local shape's box, through the transform (scale included).
        public Bounds bounds
        {
            get
            {
                LocalBox(out Vector3 c, out Vector3 s);
                Vector3 h = s * 0.5f;
                Bounds b = new Bounds(transform.TransformPoint(c - h), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
                return b;
            }
        }

        internal virtual void LocalBox(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.one; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
    }

    public class Collision
    {
        public Collider collider { get; }
        public Collision(Collider collider) => this.collider = collider;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    [Flags]
    public enum CollisionFlags { None = 0, Below = 4 }

    // Moves its transform; stands on the nearest non-trigger collider below (found with a ray), else falls freely.
    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f, stepOffset = 0.3f;
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }

        internal override void LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            s = new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f);
        }

        /// <summary>
        /// Only a downward ray is cast in this stub, so horizontal and upward motion is never
        /// blocked by walls or ceilings and only None or Below is returned, unlike Unity, which
        /// also reports Sides and Above.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 from = transform.position, to = from + motion;
            float foot = center.y - height * 0.5f;
            isGrounded = false;
            if (motion.y <= 0f)
            {
                bool trig = Physics.queriesHitTriggers;
                Physics.queriesHitTriggers = false;
                Ray down = new Ray(new Vector3(to.x, from.y + foot + stepOffset, to.z), Vector3.down);
                bool hit = Physics.Cast(down, out RaycastHit h, stepOffset - motion.y + 0.001f, Physics.AllLayers, gameObject);
                Physics.queriesHitTriggers = trig;
                if (hit && to.y + foot <= h.point.y + 0.001f)
                {
                    to.y = h.point.y - foot;
                    isGrounded = true;
                }
            }
            transform.position = to;
            velocity = Time.deltaTime > 0f ? (to - from) / Time.deltaTime : Vector3.zero;
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
    }
}

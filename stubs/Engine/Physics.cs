// Stand-in for the Unity engine (UnityEngine): plain physics. Colliders are axis-aligned boxes in
// world space; a rigidbody falls with gravity in the fixed step and comes to rest on a collider
// below it. No other contact is solved.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center;
        public virtual Vector3 LocalSize => Vector3.one;
        /// <summary>
        /// Only the center follows the rotation; the size is the lossy scale times LocalSize,
        /// unrotated, unlike Unity, whose bounds enclose the rotated collider.
        /// </summary>
        public Bounds bounds => new Bounds(transform.TransformPoint(center), Abs(Vector3.Scale(transform.lossyScale, LocalSize)));
        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public override Vector3 LocalSize => size;
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f, height = 2f;
        public override Vector3 LocalSize => new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2);
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
        public bool isKinematic;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Impulse) velocity += force / mass;
            else if (mode == ForceMode.VelocityChange) velocity += force;
            else velocity += force / (mode == ForceMode.Force ? mass : 1) * Time.fixedDeltaTime;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            // Pairs are stored in the order given, and Step never reads them, unlike Unity, where
            // the two colliders stop colliding in either order.
            if (ignore) ignored.Add((a, b)); else ignored.Remove((a, b));
        }

        static IEnumerable<Collider> Colliders(int mask) => Host.live
            .Where(go => go.activeInHierarchy && (mask & (1 << go.layer)) != 0)
            .SelectMany(go => go.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToList();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            Vector3 d = direction.normalized;
            float best = float.MaxValue;
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                // Because tMin starts at zero, a ray whose origin lies inside a box hits it at
                // distance 0, unlike Unity, whose raycasts don't detect a collider that contains
                // the origin.
                float tMin = 0, tMax = maxDistance;
                bool miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    float o = Get(origin, axis), v = Get(d, axis), lo = Get(b.min, axis), hi = Get(b.max, axis);
                    if (Math.Abs(v) < 1e-8f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    tMin = Math.Max(tMin, Math.Min(t1, t2));
                    tMax = Math.Min(tMax, Math.Max(t1, t2));
                    miss = tMin > tMax;
                }
                if (!miss && tMin < best) { best = tMin; hit = new RaycastHit { collider = c, distance = tMin, point = origin + d * tMin }; }
            }
            return hit.collider != null;
        }

        static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                Vector3 p = new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), Mathf.Clamp(position.z, b.min.z, b.max.z));
                if (Vector3.Distance(p, position) <= radius) return true;
            }
            return false;
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Host.live.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Rigidbody>()).ToList())
            {
                if (rb.isKinematic || rb.destroyed) continue;
                rb.velocity += gravity * dt;
                Transform t = rb.transform;
                var own = new HashSet<Collider>(t.gameObject.GetComponentsInTree<Collider>());
                float bottom = own.Where(c => c.enabled).Select(c => c.bounds.min.y).DefaultIfEmpty(t.position.y).Min();
                float feet = t.position.y - bottom;
                Vector3 next = t.position + rb.velocity * dt;
                if (rb.velocity.y <= 0)
                {
                    float nextBottom = next.y - feet;
                    foreach (Collider c in Colliders(~0).Where(c => !own.Contains(c)))
                    {
                        Bounds b = c.bounds;
                        if (next.x < b.min.x || next.x > b.max.x || next.z < b.min.z || next.z > b.max.z) continue;
                        if (bottom >= b.max.y - 1e-3f && nextBottom <= b.max.y)
                        {
                            next.y = b.max.y + feet;
                            rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                        }
                    }
                }
                t.position = next;
            }
        }
    }
}

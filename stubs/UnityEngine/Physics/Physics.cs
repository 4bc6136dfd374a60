// Stand-in for Unity's UnityEngine.Physics, Ray, RaycastHit and QueryTriggerInteraction (engine
// not available here): plain queries that test every enabled collider of the loaded scenes as an
// oriented box in world space; no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public struct Ray
    {
        private Vector3 dir;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            dir = direction.normalized;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get { return dir; } set { dir = value.normalized; } }

        public Vector3 GetPoint(float distance)
        {
            return origin + dir * distance;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }

        // The rigidbody's transform when the collider has one, as in Unity.
        public Transform transform
        {
            get
            {
                if (collider == null)
                    return null;
                Rigidbody body = rigidbody;
                return body != null ? body.transform : collider.transform;
            }
        }
    }

    public static class Physics
    {
        // Every layer but Ignore Raycast (2).
        public const int DefaultRaycastLayers = ~(1 << 2);

        // Whether queries with QueryTriggerInteraction.UseGlobal hit triggers.
        public static bool queriesHitTriggers = true;

        private static readonly HashSet<int> ignoredLayerPairs = new HashSet<int>();

        static Physics()
        {
            Host.Resetting += () => ignoredLayerPairs.Clear();
        }

        // Recorded only: nothing is simulated.
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
                ignoredLayerPairs.Add(LayerPair(layer1, layer2));
            else
                ignoredLayerPairs.Remove(LayerPair(layer1, layer2));
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return ignoredLayerPairs.Contains(LayerPair(layer1, layer2));
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(ray.origin, ray.direction, Vector3.zero, Quaternion.identity, maxDistance, layerMask, queryTriggerInteraction, false);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        // Sweeps a box of the given half extents and orientation; colliders it overlaps at the
        // start are reported with distance 0, point zero and the normal against the sweep.
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(center, direction.normalized, halfExtents, orientation, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();
        }

        private static int LayerPair(int layer1, int layer2)
        {
            return Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
        }

        // Hits sorted by distance. A swept box is tested exactly against each collider's box
        // (separating axes, SweepBox). A ray starting inside a collider does not hit it.
        private static List<RaycastHit> Cast(Vector3 origin, Vector3 dir, Vector3 castHalf, Quaternion castRotation, float maxDistance, int layerMask, QueryTriggerInteraction query, bool sweep)
        {
            bool hitTriggers = query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            Vector3[] castAxes = { castRotation * Vector3.right, castRotation * Vector3.up, castRotation * Vector3.forward };
            float[] castExtents = { Mathf.Abs(castHalf.x), Mathf.Abs(castHalf.y), Mathf.Abs(castHalf.z) };
            List<RaycastHit> hits = new List<RaycastHit>();

            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || !collider.gameObject.activeInHierarchy || (collider.isTrigger && !hitTriggers))
                    continue;
                if ((layerMask & (1 << collider.gameObject.layer)) == 0)
                    continue;

                Vector3 boxCenter;
                Vector3[] axes;
                float[] half;
                collider.GetWorldBox(out boxCenter, out axes, out half);

                float enter, exit;
                Vector3 normal;
                bool met = sweep ? SweepBox(origin - boxCenter, dir, axes, half, castAxes, castExtents, out enter, out exit, out normal)
                    : RayBox(origin - boxCenter, dir, axes, half, out enter, out exit, out normal);
                if (!met || exit < 0f || enter > maxDistance)
                    continue;

                RaycastHit hit = new RaycastHit();
                hit.collider = collider;
                if (enter < 0f)
                {
                    if (!sweep)
                        continue;
                    hit.distance = 0f;
                    hit.point = Vector3.zero;
                    hit.normal = -dir;
                }
                else
                {
                    hit.distance = enter;
                    hit.normal = normal;
                    hit.point = sweep ? ClosestPointInBox(origin + dir * enter, boxCenter, axes, half) : origin + dir * enter;
                }
                hits.Add(hit);
            }

            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // Slab test of a ray (relative to the box centre) against an oriented box.
        private static bool RayBox(Vector3 relOrigin, Vector3 dir, Vector3[] axes, float[] half, out float enter, out float exit, out Vector3 normal)
        {
            enter = float.NegativeInfinity;
            exit = float.PositiveInfinity;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float o = Vector3.Dot(axes[i], relOrigin);
                float d = Vector3.Dot(axes[i], dir);
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (Mathf.Abs(o) > half[i])
                        return false;
                    continue;
                }
                float t1 = (-half[i] - o) / d;
                float t2 = (half[i] - o) / d;
                if (t1 > t2)
                {
                    float t = t1;
                    t1 = t2;
                    t2 = t;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    normal = d > 0f ? -axes[i] : axes[i];
                }
                exit = Mathf.Min(exit, t2);
                if (enter > exit)
                    return false;
            }
            return true;
        }

        // The cast box at distance t overlaps the collider's box unless one of the 15 separating
        // axes parts them; along each axis that bounds t to an interval, and the hit is where all
        // intervals meet. (Growing the collider's box instead is far too wide for a long, thin cast.)
        private static bool SweepBox(Vector3 relOrigin, Vector3 dir, Vector3[] axes, float[] half, Vector3[] castAxes, float[] castHalf, out float enter, out float exit, out Vector3 normal)
        {
            enter = float.NegativeInfinity;
            exit = float.PositiveInfinity;
            normal = Vector3.zero;
            List<Vector3> tests = new List<Vector3>(axes);
            tests.AddRange(castAxes);
            foreach (Vector3 a in axes)
            {
                foreach (Vector3 b in castAxes)
                {
                    Vector3 c = Vector3.Cross(a, b);
                    if (c.sqrMagnitude > 1e-6f)
                        tests.Add(c.normalized);
                }
            }
            foreach (Vector3 l in tests)
            {
                float r = 0f;
                for (int i = 0; i < 3; i++)
                    r += half[i] * Mathf.Abs(Vector3.Dot(axes[i], l)) + castHalf[i] * Mathf.Abs(Vector3.Dot(castAxes[i], l));
                float o = Vector3.Dot(relOrigin, l);
                float d = Vector3.Dot(dir, l);
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (Mathf.Abs(o) > r)
                        return false;
                    continue;
                }
                float t1 = Mathf.Min((-r - o) / d, (r - o) / d);
                float t2 = Mathf.Max((-r - o) / d, (r - o) / d);
                if (t1 > enter)
                {
                    enter = t1;
                    normal = d > 0f ? -l : l;
                }
                exit = Mathf.Min(exit, t2);
                if (enter > exit)
                    return false;
            }
            return true;
        }

        private static Vector3 ClosestPointInBox(Vector3 point, Vector3 center, Vector3[] axes, float[] half)
        {
            Vector3 result = center;
            for (int i = 0; i < 3; i++)
                result += axes[i] * Mathf.Clamp(Vector3.Dot(axes[i], point - center), -half[i], half[i]);
            return result;
        }
    }
}

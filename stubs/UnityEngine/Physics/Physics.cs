// Stand-in for Unity's UnityEngine.Physics, Ray, RaycastHit and QueryTriggerInteraction (engine
// not available here): plain queries that test every enabled collider of the loaded scenes as an
// oriented box in world space; no simulation.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Collide
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }

        public Vector3 GetPoint(float distance)
        {
            return origin + direction * distance;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        // Every layer but Ignore Raycast (2).
        public const int DefaultRaycastLayers = ~(1 << 2);

        // Nothing is simulated, so there are no collisions to leave out.
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(ray.origin, ray.direction, Vector3.zero, Quaternion.identity, maxDistance, layerMask, false);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        // Sweeps a box of the given half extents and orientation; colliders it overlaps at the
        // start are reported with distance 0.
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(center, direction.normalized, halfExtents, orientation, maxDistance, layerMask, true).ToArray();
        }

        // Hits sorted by distance, with the point that the ray (or the swept box's centre) has then
        // reached. Triggers are hit too, as queries do by default. A ray (a box of no size) is tested
        // exactly against each collider's box by SweepBox; a ray starting inside a collider does not hit it.
        private static List<RaycastHit> Cast(Vector3 origin, Vector3 dir, Vector3 castHalf, Quaternion castRotation, float maxDistance, int layerMask, bool sweep)
        {
            Vector3[] castAxes = { castRotation * Vector3.right, castRotation * Vector3.up, castRotation * Vector3.forward };
            float[] castExtents = { Mathf.Abs(castHalf.x), Mathf.Abs(castHalf.y), Mathf.Abs(castHalf.z) };
            List<RaycastHit> hits = new List<RaycastHit>();

            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || !collider.gameObject.activeInHierarchy || (layerMask & (1 << collider.gameObject.layer)) == 0)
                    continue;

                Vector3 boxCenter;
                Vector3[] axes;
                float[] half;
                Collider.GetWorldBox(collider.transform, collider.LocalSize, out boxCenter, out axes, out half);

                float enter, exit;
                if (!SweepBox(origin - boxCenter, dir, axes, half, castAxes, castExtents, out enter, out exit) || exit < 0f || enter > maxDistance || (enter < 0f && !sweep))
                    continue;
                float distance = Mathf.Max(enter, 0f);
                hits.Add(new RaycastHit { collider = collider, distance = distance, point = origin + dir * distance });
            }

            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // The cast box at distance t overlaps the collider's box unless one of the 15 separating
        // axes parts them; along each axis that bounds t to an interval, and the hit is where all
        // intervals meet. (Growing the collider's box instead is far too wide for a long, thin cast.)
        private static bool SweepBox(Vector3 relOrigin, Vector3 dir, Vector3[] axes, float[] half, Vector3[] castAxes, float[] castHalf, out float enter, out float exit)
        {
            enter = float.NegativeInfinity;
            exit = float.PositiveInfinity;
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
                enter = Mathf.Max(enter, Mathf.Min((-r - o) / d, (r - o) / d));
                exit = Mathf.Min(exit, Mathf.Max((-r - o) / d, (r - o) / d));
                if (enter > exit)
                    return false;
            }
            return true;
        }
    }
}

// Stand-in for Unity's UnityEngine.Collider, BoxCollider and MeshCollider (engine not available
// here): each is a box in world space, placed by its transform's position, rotation and lossy
// scale, that Physics queries test against.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The world-space box, as an axis-aligned bounding box.
        public Bounds bounds { get { return AxisBox(transform, LocalSize); } }

        // The size of the box, centred on the collider's transform, in its local space.
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        // World centre, unit axes and half extents along them of a box of the given local size centred on t.
        internal static void GetWorldBox(Transform t, Vector3 size, out Vector3 center, out Vector3[] axes, out float[] half)
        {
            Quaternion rotation = t.rotation;
            Vector3 scale = t.lossyScale;
            center = t.position;
            axes = new Vector3[] { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward };
            half = new float[] { Mathf.Abs(size.x * scale.x) * 0.5f, Mathf.Abs(size.y * scale.y) * 0.5f, Mathf.Abs(size.z * scale.z) * 0.5f };
        }

        // That box as an axis-aligned bounding box (Renderer.bounds too).
        internal static Bounds AxisBox(Transform t, Vector3 size)
        {
            Vector3 center;
            Vector3[] axes;
            float[] half;
            GetWorldBox(t, size, out center, out axes, out half);
            Vector3 extents = Vector3.zero;
            for (int i = 0; i < 3; i++)
                extents += new Vector3(Mathf.Abs(axes[i].x), Mathf.Abs(axes[i].y), Mathf.Abs(axes[i].z)) * half[i];
            return new Bounds(center, extents * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalSize { get { return size; } }
    }

    // Its mesh counts as the unit box around the object's origin, scaled by the object.
    public class MeshCollider : Collider
    {
    }
}

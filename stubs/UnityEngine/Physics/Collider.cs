// Stand-in for Unity's UnityEngine.Collider, BoxCollider and MeshCollider (engine not available
// here): each is a box in world space, placed by its transform's position, rotation and lossy
// scale, that Physics queries test against.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // The world-space box, as an axis-aligned bounding box.
        public Bounds bounds
        {
            get
            {
                Vector3 center;
                Vector3[] axes;
                float[] half;
                GetWorldBox(out center, out axes, out half);
                Vector3 extents = Vector3.zero;
                for (int i = 0; i < 3; i++)
                    extents += new Vector3(Mathf.Abs(axes[i].x), Mathf.Abs(axes[i].y), Mathf.Abs(axes[i].z)) * half[i];
                return new Bounds(center, extents * 2f);
            }
        }

        // The box in the collider's local space.
        protected virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        protected virtual Vector3 LocalSize { get { return Vector3.one; } }

        // World centre, unit axes and half extents along them.
        internal void GetWorldBox(out Vector3 center, out Vector3[] axes, out float[] half)
        {
            Transform t = transform;
            Quaternion rotation = t.rotation;
            Vector3 scale = t.lossyScale;
            Vector3 size = LocalSize;
            center = t.TransformPoint(LocalCenter);
            axes = new Vector3[] { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward };
            half = new float[] { Mathf.Abs(size.x * scale.x) * 0.5f, Mathf.Abs(size.y * scale.y) * 0.5f, Mathf.Abs(size.z * scale.z) * 0.5f };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        protected override Vector3 LocalCenter { get { return center; } }
        protected override Vector3 LocalSize { get { return size; } }
    }

    // Its mesh counts as the unit box around the object's origin, scaled by the object.
    public class MeshCollider : Collider
    {
    }
}

// Stand-in for Unity's UnityEngine.Rigidbody, ForceMode, ConfigurableJoint,
// ConfigurableJointMotion and SoftJointLimit (engine not available here): no simulation; the body's
// position is its transform's, forces do nothing and joint settings keep their values.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2
    }

    public class Rigidbody : Component
    {
        public Vector3 position { set { transform.position = value; } }
        public Vector3 velocity { get; }
        public Vector3 centerOfMass { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool freezeRotation { get; set; }
        public float drag { get; set; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
        }
    }

    public enum ConfigurableJointMotion
    {
        Locked,
        Free = 2
    }

    public struct SoftJointLimit
    {
        public float limit { get; set; }
    }

    public class ConfigurableJoint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public ConfigurableJointMotion angularXMotion { get; set; }
        public ConfigurableJointMotion angularYMotion { get; set; }
        public SoftJointLimit linearLimit { get; set; }
    }
}

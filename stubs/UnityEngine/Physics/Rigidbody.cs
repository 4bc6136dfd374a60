// Stand-in for Unity's UnityEngine.Rigidbody, ForceMode, Joint, ConfigurableJoint,
// ConfigurableJointMotion and SoftJointLimit (engine not available here): no simulation; the body's
// position is its transform's, forces do nothing and joint settings keep their values.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public class Rigidbody : Component
    {
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Vector3 velocity { get; set; }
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
        Limited,
        Free
    }

    public struct SoftJointLimit
    {
        public float limit { get; set; }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
    }

    public class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion angularXMotion { get; set; }
        public ConfigurableJointMotion angularYMotion { get; set; }
        public SoftJointLimit linearLimit { get; set; }
    }
}

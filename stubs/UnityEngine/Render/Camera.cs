// Stand-in for Unity's UnityEngine.Camera (engine not available here): keeps its settings and
// projects between world and screen space from its transform (looking along local +Z, screen
// origin bottom-left, Screen.width x Screen.height pixels); draws nothing.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;

        // The enabled cameras of the loaded scenes.
        public static Camera[] allCameras
        {
            get { return Object.FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray(); }
        }

        // The first enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera[] cameras = allCameras;
                return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfView(local.z);
            return new Vector3((0.5f + 0.5f * local.x / half.x) * Screen.width, (0.5f + 0.5f * local.y / half.y) * Screen.height, local.z);
        }

        // position.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfView(position.z);
            Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * half.x, (position.y / Screen.height * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        // The ray starts on the near plane (0.3 in front): along the view axis for an orthographic
        // camera, away from the camera's position for a perspective one.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0.3f));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }

        // Half width and half height of the view at the given depth, in the screen's aspect.
        private Vector2 HalfView(float depth)
        {
            float halfHeight = orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * (Screen.width / (float)Screen.height), halfHeight);
        }
    }
}

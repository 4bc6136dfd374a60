// Stand-in for Unity's UnityEngine.Camera (engine not available here): keeps its settings and
// projects between world and screen space from its transform (looking along local +Z, screen
// origin bottom-left, Screen.width x Screen.height pixels); draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float aspectOverride = -1f;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        // Width over height of the screen unless set.
        public float aspect
        {
            get { return aspectOverride > 0f ? aspectOverride : pixelWidth / (float)pixelHeight; }
            set { aspectOverride = value; }
        }

        // The enabled cameras of the loaded scenes.
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> cameras = new List<Camera>();
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled)
                        cameras.Add(camera);
                }
                return cameras.ToArray();
            }
        }

        // The first enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera[] cameras = allCameras;
                foreach (Camera camera in cameras)
                {
                    if (camera.CompareTag("MainCamera"))
                        return camera;
                }
                return cameras.Length > 0 ? cameras[0] : null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfView(local.z);
            return new Vector3((0.5f + 0.5f * local.x / half.x) * pixelWidth, (0.5f + 0.5f * local.y / half.y) * pixelHeight, local.z);
        }

        // position.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfView(position.z);
            Vector3 local = new Vector3((position.x / pixelWidth * 2f - 1f) * half.x, (position.y / pixelHeight * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        // The ray starts on the near plane: along the view axis for an orthographic camera, away
        // from the camera's position for a perspective one.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }

        // Half width and half height of the view at the given depth.
        private Vector2 HalfView(float depth)
        {
            float halfHeight = orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * aspect, halfHeight);
        }
    }
}

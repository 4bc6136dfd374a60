// Stand-in for Unity's UnityEngine.Input, Touch, TouchPhase and KeyCode (engine not available here).
// The host feeds one frame of input at a time; it is cleared after the frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        LeftShift = 304,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        private static readonly List<Touch> touchList = new List<Touch>();
        private static readonly Dictionary<int, Vector2> lastTouch = new Dictionary<int, Vector2>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static Vector3 mouse;
        private static bool mouseHeld, mouseDown, mouseUp;

        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
        public static bool anyKeyDown { get { return keysDown.Count > 0 || mouseDown; } }

        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        internal static void AddTouch(Vector2 position, TouchPhase phase, int fingerId)
        {
            Vector2 delta = phase != TouchPhase.Began && lastTouch.TryGetValue(fingerId, out Vector2 last) ? position - last : Vector2.zero;
            touchList.RemoveAll(t => t.fingerId == fingerId);
            touchList.Add(new Touch
            {
                fingerId = fingerId,
                position = position,
                deltaPosition = delta,
                deltaTime = Time.deltaTime,
                tapCount = 1,
                phase = phase
            });
            if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) lastTouch.Remove(fingerId);
            else lastTouch[fingerId] = position;
        }

        internal static void SetMouse(Vector2 position, bool down)
        {
            mouse = position;
            if (down && !mouseHeld) mouseDown = true;
            if (!down && mouseHeld) mouseUp = true;
            mouseHeld = down;
        }

        internal static void PressKey(KeyCode key) { keysDown.Add(key); }

        // After each frame the frame's touches, keys and mouse edges are gone; Host.Reset forgets everything.
        internal static void Clear(bool all = false)
        {
            touchList.Clear();
            keysDown.Clear();
            mouseDown = mouseUp = false;
            if (!all) return;
            lastTouch.Clear();
            mouse = Vector3.zero;
            mouseHeld = false;
        }
    }
}

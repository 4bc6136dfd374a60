// Stand-in for Unity's UnityEngine.Input, Touch, TouchPhase and KeyCode (engine not available here).
// The host feeds one frame of input at a time; it is cleared after the frame.
using System.Collections.Generic;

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
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        private static readonly List<Touch> touchList = new List<Touch>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static Vector3 mouse;
        private static bool mouseHeld, mouseDown;

        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool anyKeyDown { get { return keysDown.Count > 0 || mouseDown; } }

        public static Vector3 mousePosition { get { return mouse; } }

        internal static void AddTouch(Vector2 position, TouchPhase phase, int fingerId)
        {
            touchList.RemoveAll(t => t.fingerId == fingerId);
            touchList.Add(new Touch { fingerId = fingerId, position = position, phase = phase });
        }

        internal static void SetMouse(Vector2 position, bool down)
        {
            mouse = position;
            if (down && !mouseHeld) mouseDown = true;
            mouseHeld = down;
        }

        internal static void PressKey(KeyCode key) { keysDown.Add(key); }

        // After each frame the frame's touches, keys and mouse edges are gone; Host.Reset forgets everything.
        internal static void Clear(bool all = false)
        {
            touchList.Clear();
            keysDown.Clear();
            mouseDown = false;
            if (!all) return;
            mouse = Vector3.zero;
            mouseHeld = false;
        }
    }
}

// Stand-in for Unity's UnityEngine.EventSystems (EventSystem, PointerEventData, handler interfaces). There is no
// input module or raycaster: the host names an object and the static helpers at the end of EventSystem send it
// the pointer events that a touch on it would, the way Unity's input module and ExecuteEvents do.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 delta { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool dragging { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        private const int DragThreshold = 10;
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        private static PointerEventData press;
        private static GameObject hovered;

        static EventSystem()
        {
            Host.Resetting += () => { systems.Clear(); press = null; hovered = null; };
        }

        public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

        // Nothing here reads the selection (there is no keyboard or pad navigation).
        public void SetSelectedGameObject(GameObject selected) { }

        private void OnEnable() { systems.Add(this); }

        private void OnDisable() { systems.Remove(this); }

        // ---- Host-facing dispatch. PointerDown and Drag return false, sending nothing, when go cannot be hit:
        // inactive, or under a CanvasGroup that does not block raycasts (as Unity's raycaster would skip it).

        // Press on go: exit to the objects that the pointer leaves, then down to the first object up the hierarchy
        // that handles it. The press is kept until PointerUp.
        public static bool PointerDown(GameObject go)
        {
            if (!Hittable(go))
                return false;
            PointerEventData data = new PointerEventData();
            for (Transform t = hovered != null ? hovered.transform : null; t != null && !go.transform.IsChildOf(t); t = t.parent)
                Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
            hovered = go;
            GameObject pressed = GetHandler<IPointerDownHandler>(go);
            Execute<IPointerDownHandler>(pressed, h => h.OnPointerDown(data));
            data.pointerPress = pressed != null ? pressed : GetHandler<IPointerClickHandler>(go);
            data.pointerDrag = GetHandler<IDragHandler>(go);
            press = data;
            return true;
        }

        // Release over go: up to the pressed object, click when go's click handler is that same object, end drag if
        // dragging. Returns false when nothing was pressed.
        public static bool PointerUp(GameObject go)
        {
            PointerEventData data = press;
            press = null;
            if (data == null)
                return false;
            Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            if (data.pointerPress != null && Hittable(go) && data.pointerPress == GetHandler<IPointerClickHandler>(go))
                Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
            if (data.dragging)
                Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            return true;
        }

        // A swipe on go: down, then `steps` frames each moving the pointer by delta / steps (begin drag once past
        // the drag threshold, then a drag event each move), one more frame, then up over go (which ends the drag).
        public static bool Drag(GameObject go, Vector2 delta, int steps)
        {
            if (!PointerDown(go))
                return false;
            PointerEventData data = press;
            steps = Math.Max(steps, 1);
            Vector2 moved = Vector2.zero;
            for (int i = 0; i < steps; i++)
            {
                Host.Step();
                if (press != data)
                    return true;
                data.delta = delta / steps;
                moved += data.delta;
                if (data.pointerDrag == null)
                    continue;
                if (!data.dragging)
                {
                    if (moved.sqrMagnitude < DragThreshold * DragThreshold)
                        continue;
                    Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                    data.dragging = true;
                }
                if (data.pointerPress != data.pointerDrag)
                {
                    Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                    data.pointerPress = null;
                }
                Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
            }
            Host.Step();
            data.delta = Vector2.zero;
            return PointerUp(go);
        }

        private static bool Hittable(GameObject go)
        {
            return go != null && go.activeInHierarchy && CanvasGroup.Allows(go.transform, g => g.blocksRaycasts);
        }

        private static bool Valid(Component c)
        {
            Behaviour b = c as Behaviour;
            return b != null ? b.isActiveAndEnabled : c != null;
        }

        // Calls f on each active handler of type T on go (none when go is null).
        private static void Execute<T>(GameObject go, Action<T> f) where T : class
        {
            if (go == null)
                return;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!(c is T) || !Valid(c))
                    continue;
                try
                {
                    f(c as T);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static GameObject GetHandler<T>(GameObject go) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (Component c in t.GetComponents<Component>())
                    if (c is T && Valid(c))
                        return t.gameObject;
            return null;
        }
    }
}

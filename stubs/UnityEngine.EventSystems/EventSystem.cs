// Stand-in for Unity's UnityEngine.EventSystems (EventSystem, PointerEventData, handler interfaces). There is no
// input module or raycaster: the host names an object and the static helpers at the end of EventSystem send it
// the pointer events that a touch on it would, the way Unity's input module and ExecuteEvents do.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
        public bool used { get; private set; }
        public void Use() { used = true; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public int pointerId { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        private static PointerEventData press;
        private static GameObject hovered;
        private GameObject selected;

        public int pixelDragThreshold = 10;

        static EventSystem()
        {
            Host.Resetting += () => { systems.Clear(); press = null; hovered = null; };
        }

        public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

        public GameObject currentSelectedGameObject { get { return selected; } }

        public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { this.selected = selected; }

        private void OnEnable() { systems.Add(this); }

        private void OnDisable() { systems.Remove(this); }

        // ---- Host-facing dispatch. Each helper returns false, sending nothing, when go cannot be hit: inactive,
        // or under a CanvasGroup that does not block raycasts (as Unity's raycaster would skip it).

        // Press on go: enter (if the pointer was elsewhere), then down to the first object up the hierarchy that
        // handles it. The press is kept until PointerUp.
        public static bool PointerDown(GameObject go)
        {
            if (!Hittable(go))
                return false;
            PointerEventData data = new PointerEventData(current) { eligibleForClick = true, clickCount = 1, pointerId = -1 };
            Hover(go, data);
            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            data.pointerPress = pressed != null ? pressed : GetHandler<IPointerClickHandler>(go);
            data.rawPointerPress = go;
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
            if (data.pointerPress != null)
                Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            GameObject clickHandler = Hittable(go) ? GetHandler<IPointerClickHandler>(go) : null;
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
            if (data.pointerDrag != null && data.dragging)
                Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            data.dragging = false;
            data.pointerDrag = null;
            return true;
        }

        // Down and up on go (which clicks it).
        public static bool Click(GameObject go)
        {
            return PointerDown(go) && PointerUp(go);
        }

        // The pointer leaves go for empty space: exit to go and each of its parents.
        public static bool PointerExit(GameObject go)
        {
            if (go == null)
                return false;
            PointerEventData data = press ?? new PointerEventData(current);
            hovered = go;
            Hover(null, data);
            return true;
        }

        // A swipe on go: down, then `steps` frames each moving the pointer by delta / steps (begin drag once past
        // pixelDragThreshold, then a drag event each move), one more frame, then up over go (which ends the drag).
        public static bool Drag(GameObject go, Vector2 delta, int steps)
        {
            if (!PointerDown(go))
                return false;
            PointerEventData data = press;
            steps = Math.Max(steps, 1);
            int threshold = current != null ? current.pixelDragThreshold : 10;
            for (int i = 0; i < steps; i++)
            {
                Host.Step();
                if (press != data)
                    return true;
                data.delta = delta / steps;
                data.position += data.delta;
                if (data.pointerDrag == null)
                    continue;
                if (!data.dragging)
                {
                    if ((data.position - data.pressPosition).sqrMagnitude < threshold * threshold)
                        continue;
                    Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                    data.dragging = true;
                }
                if (data.pointerPress != data.pointerDrag && data.pointerPress != null)
                {
                    Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                    data.eligibleForClick = false;
                    data.pointerPress = null;
                    data.rawPointerPress = null;
                }
                Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
            }
            Host.Step();
            data.delta = Vector2.zero;
            return PointerUp(go);
        }

        private static bool Hittable(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
                return false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled)
                {
                    if (!g.blocksRaycasts)
                        return false;
                    if (g.ignoreParentGroups)
                        break;
                }
            }
            return true;
        }

        // Exit to the old hovered chain and enter to the new one, up to (not including) their common parent.
        private static void Hover(GameObject go, PointerEventData data)
        {
            if (hovered == go)
                return;
            Transform common = null;
            for (Transform a = hovered != null ? hovered.transform : null; a != null && common == null; a = a.parent)
                for (Transform b = go != null ? go.transform : null; b != null; b = b.parent)
                    if (a == b)
                    {
                        common = a;
                        break;
                    }
            for (Transform t = hovered != null ? hovered.transform : null; t != null && t != common; t = t.parent)
                Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
            for (Transform t = go != null ? go.transform : null; t != null && t != common; t = t.parent)
                Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
            hovered = go;
            data.pointerEnter = go;
        }

        private static bool Valid(Component c)
        {
            Behaviour b = c as Behaviour;
            return b != null ? b.isActiveAndEnabled : c != null;
        }

        private static bool Execute<T>(GameObject go, Action<T> f) where T : class
        {
            bool any = false;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!(c is T) || !Valid(c))
                    continue;
                any = true;
                try
                {
                    f(c as T);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return any;
        }

        private static GameObject GetHandler<T>(GameObject go) where T : class
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                foreach (Component c in t.GetComponents<Component>())
                    if (c is T && Valid(c))
                        return t.gameObject;
            return null;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> f) where T : class
        {
            GameObject handler = GetHandler<T>(go);
            if (handler != null)
                Execute(handler, f);
            return handler;
        }
    }
}

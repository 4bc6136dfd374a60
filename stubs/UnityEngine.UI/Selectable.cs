// Stand-in for Unity's UnityEngine.UI selectables (Selectable, Button, Scrollbar) and ScrollRect: they keep their
// values and draw nothing; a Button invokes onClick when clicked while no CanvasGroup above it forbids interaction.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour, IPointerDownHandler
    {
        public Graphic targetGraphic;

        // Takes the press, so that the click comes back to this selectable, not to a down handler above it.
        public virtual void OnPointerDown(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (CanvasGroup.Allows(transform, g => g.interactable))
                onClick.Invoke();
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] private float m_Size = 0.2f;

        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public bool horizontal = true;
        public Scrollbar verticalScrollbar;
        public float verticalNormalizedPosition;
    }
}

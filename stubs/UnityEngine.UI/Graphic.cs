// Stand-in for Unity's UnityEngine.UI graphics (Graphic, Image, Text): they keep their values and draw nothing.
// CrossFadeAlpha really fades the CanvasRenderer alpha over time, as in Unity.
using System.Collections;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : MonoBehaviour
    {
        private Coroutine fade;

        public Color color { get; set; } = Color.white;

        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }

        // Fades canvasRenderer's alpha linearly to alpha over duration (at once when inactive or duration is 0).
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (fade != null)
                StopCoroutine(fade);
            fade = null;
            if (duration <= 0f || !gameObject.activeInHierarchy)
                canvasRenderer.SetAlpha(alpha);
            else
                fade = StartCoroutine(Fade(canvasRenderer.GetAlpha(), alpha, duration, ignoreTimeScale));
        }

        private IEnumerator Fade(float from, float to, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetAlpha(Mathf.Lerp(from, to, elapsed / duration));
                yield return null;
            }
            canvasRenderer.SetAlpha(to);
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite;

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font;
        public int fontSize = 14;
    }
}

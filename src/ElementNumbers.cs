using UnityEngine;

/// <summary>
/// The dots on a puzzle piece that show its number, and the sprite holders that show the
/// chapter sprite on the menu pieces.
/// </summary>
public class ElementNumbers : MonoBehaviour
{
    [SerializeField] private SpriteRenderer[] dots;
    [SerializeField] private GameObject[] menuSprites;

    // Shows the first `number` dots with the single dot sprite and hides the rest.
    public void SetupNumbers(PuzzleElementSetup setup)
    {
        Sprite dot = PuzzleElementFactory.Instance.SingleDotSprite;
        for (int i = 0; i < dots.Length; i++)
        {
            dots[i].sprite = dot;
            dots[i].gameObject.SetActive(i < setup.number);
        }
    }

    public GameObject[] GetMenuSprites()
    {
        return menuSprites;
    }
}

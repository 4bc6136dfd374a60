using UnityEngine;

/// <summary>
/// A game type tab (forms, colors, numbers, rebuild) that shows that type's chapter buttons.
/// </summary>
public class GameTypeButton : MonoBehaviour
{
    [SerializeField] private ChapterButtonsType type;

    public void LoadMyChapterButtons()
    {
        if (ChapterLoadManager.Instance != null)
        {
            ChapterLoadManager.Instance.LoadChapterButtons(type);
        }
        GetComponentInParent<GameTypeButtonsParent>().SetActiveButton(this);
    }
}

using UnityEngine;

/// <summary>
/// Tells a menu drag piece which chapter type it stands for (set by MenuManager.RegisterMe).
/// </summary>
public class MenuDraggerInfo : MonoBehaviour
{
    public ChapterButtonsType Type { get; set; }
}

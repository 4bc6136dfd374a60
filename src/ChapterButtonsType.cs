/// <summary>
/// Game types that chapter tabs and menu drag pieces stand for.
/// </summary>
public enum ChapterButtonsType
{
    none,
    forms,
    colors,
    numbers,
    rebuild
}

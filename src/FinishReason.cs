/// <summary>
/// Why LevelManager ends a chapter and returns to LevelSelection.
/// </summary>
public enum FinishReason
{
    notPaid,
    finished
}

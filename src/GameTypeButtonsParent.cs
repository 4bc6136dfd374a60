using UnityEngine;

/// <summary>
/// The row of game type tabs in the parent area; remembers which tab is selected.
/// </summary>
public class GameTypeButtonsParent : MonoBehaviour
{
    private GameTypeButton activeButton;

    public bool OneAlreadyActive()
    {
        return activeButton != null;
    }

    public void SetActiveButton(GameTypeButton button)
    {
        activeButton = button;
    }
}

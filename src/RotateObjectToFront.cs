/*
 * On tap, asks PuzzleSceneManager, if present, to rotate the stage toward this element.
 */
using UnityEngine;

public class RotateObjectToFront : OnTap_Anim
{
    protected override void ActionOnTap()
    {
        if (PuzzleSceneManager.Instance != null)
            PuzzleSceneManager.Instance.RotStageToTappedElement(gameObject.transform);
    }
}

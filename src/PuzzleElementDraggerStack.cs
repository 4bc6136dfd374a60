/*
 * Stack version of the dragger: on release, the piece is handed to the first found element that
 * the scene manager judges equal to it, via AddMatchingElement. If there is no such element, the
 * piece returns to its rope.
 */
using DG.Tweening;
using UnityEngine;

public class PuzzleElementDraggerStack : PuzzleElementDragger
{

    private const bool stackOffsetEnabled = true;
    private Vector3 checkDir;

    protected override void PullElementOffTheRope()
    {
        base.PullElementOffTheRope();
    }

    protected override void HandleMatching(PuzzleElement[] otherPuzzleElements)
    {
        if (otherPuzzleElements != null && otherPuzzleElements.Length != 0)
        {
            // Checks from the farthest hit inward, skipping null entries.
            foreach (PuzzleElement _element in otherPuzzleElements)
            {
                if (_element == null)
                    continue;

                if (!PuzzleSceneManager.Instance.AreElementsEqual(_element, puzzleElement))
                    continue;
                else
                    if (_element != null)
                    {
                        MatchElement(_element);
                        return;
                    }
            }
        }

        MoveElementBack();
    }

    protected override void MatchElement (PuzzleElement matchedElement) {
        transform.LookAt (PuzzleSceneManager.Instance.OrthoCam.transform);
		transform.Rotate (Vector3.up, 180, Space.Self);

        // Unlike the other versions, this piece is not destroyed; its game object is passed to the
        // matched element.
        matchedElement.AddMatchingElement(gameObject);
	}

    protected override void StopAndResetDotweenAnimations()
    {
        base.StopAndResetDotweenAnimations();
        // Keeps only the yaw and lays the piece at 90° pitch with no roll.
        transform.rotation = Quaternion.Euler(Vector3.right * 90 + Vector3.up * transform.rotation.eulerAngles.y);
    }
}

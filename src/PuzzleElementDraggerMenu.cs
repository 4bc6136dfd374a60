/*
 * Menu version of the dragger: dropping the piece onto an element loads the chapter named by its
 * MenuDraggerInfo type; otherwise the piece returns to its rope.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleElementDraggerMenu : PuzzleElementDragger {

    private List<PuzzleElement> enteredElements;

    private const float MAX_PLACEMENT_OFFSET = 0.1f;
    protected override void Awake() {
        base.Awake();

    }

    protected override void PullElementOffTheRope() {
        base.PullElementOffTheRope();
    }

    /// <summary>
    /// Only index 0, the farthest hit, is considered. A null array, an empty array and a null first
    /// entry all send the piece back.
    /// </summary>
    protected override void HandleMatching(PuzzleElement[] otherPuzzleElements)
    {
        if (otherPuzzleElements != null)
        {
            if (otherPuzzleElements.Length == 0)
            {
                ReattachMenuElement(GetComponent<MenuDraggerInfo>().Type);
                return;
            }
            if (otherPuzzleElements[0] != null)
            {
                MatchElement(otherPuzzleElements[0].transform);
                return;
            }
        }
        ReattachMenuElement(GetComponent<MenuDraggerInfo>().Type);
    }


    protected override void MatchElement(Transform matchedElement)
    {
        transform.LookAt(PuzzleSceneManager.Instance.OrthoCam.transform);
        transform.Rotate(Vector3.up, 180, Space.Self);

        // Finishes any tweens on the target at once before the chapter loads and this dragged copy
        // is destroyed.
        matchedElement.DOComplete(false);


        MenuManager.Instance.AutoLoadLastChapter(GetComponent<MenuDraggerInfo>().Type);
        Destroy(gameObject);

    }
}

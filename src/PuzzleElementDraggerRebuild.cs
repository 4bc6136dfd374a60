/*
 * Rebuild version of the dragger: on release, the piece hands itself and the elements found
 * beneath it to the scene manager's AddMatchGroup. The outcome comes back through the public
 * SetRebuildElementBack, which returns the piece using the stored Scaling and Rotation, or
 * RebuildMatchElement, which shrinks it away and gives the target a solid material.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleElementDraggerRebuild : PuzzleElementDragger {

    private List<PuzzleElement> enteredElements;
    private const float MAX_PLACEMENT_OFFSET = 0.1f;
    private Vector3 scaling;
    private Quaternion rotation;

    private const float shrinkDuration = 0.25f;

    public Vector3 Scaling {
        get {
            return scaling;
        }
        set {
            scaling = value;
        }
    }

    public Quaternion Rotation {
        get {
            return rotation;
        }
        set {
            rotation = value;
        }
    }

    protected override void Awake() {
        base.Awake();


        // Adds a trigger box on the first child, enlarged by 1.5 on every axis.
        BoxCollider newCol = transform.GetChild(0).gameObject.AddComponent<BoxCollider>();
        newCol.isTrigger = true;
        newCol.size += Vector3.one * 1.5f;
        
    }

    protected override void PullElementOffTheRope() {
        base.PullElementOffTheRope();
    }

    protected override void HandleMatching(PuzzleElement[] puzzleElements)
    {
        transform.LookAt(PuzzleSceneManager.Instance.OrthoCam.transform);
        transform.Rotate(Vector3.up, 180, Space.Self);

        // Does not resolve the match itself; the scene manager later calls one of the public
        // methods below.
        PuzzleSceneManager.Instance.AddMatchGroup(puzzleElements, puzzleElement);
    }

    public void SetRebuildElementBack () {
        MoveElementBack(scaling, rotation);
    }

    public void RebuildMatchElement (Transform _other) {
        MatchElement(_other);
    }

    protected override void MatchElement(Transform matchedElement)
    {
        transform.LookAt(PuzzleSceneManager.Instance.OrthoCam.transform);
        transform.Rotate(Vector3.up, 180, Space.Self);

        matchedElement.DOComplete(false);

        // Shrinks to zero over 0.25 seconds with a back ease. Only then is the target recoloured
        // with the base material and its setup colour, and this piece destroyed.
        transform.DOScale(Vector3.zero, shrinkDuration).SetEase(Ease.InBack).OnComplete(() =>
        {
            matchedElement.GetComponentInChildren<MeshRenderer>().material = PuzzleElementFactory.Instance.BaseMaterial3D;
            PuzzleElementFactory.Instance.SetSolidMaterial(matchedElement.gameObject, matchedElement.gameObject.GetComponent<PuzzleElement>().ElementSetup.color);
            
            Destroy(gameObject);
        });
    }

}

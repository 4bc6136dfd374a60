/*
 * Hangs a puzzle piece from a physics-driven parent so it can swing before being dragged. Each
 * attach removes the piece already there, resets the parent's position with a small random tilt,
 * takes a new piece from PuzzleElementFactory and connects its ConfigurableJoint to the parent's
 * Rigidbody. The overload taking a scale and rotation also resizes the piece and, at the end of
 * the frame, anchors the joint where a downward ray meets a rope anchor collider before letting
 * physics run. The menu overload registers the piece with MenuManager, and the last setup used is
 * kept so ReattachLastElement can rebuild it.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

public class PuzzleElementAttachmentHelper : MonoBehaviour
{
    [SerializeField] Transform elementParent;
    [SerializeField] GameObject cylinder;

    PuzzleElementSetup lastSpawnedElementSetup;

    /// <summary>
    /// True while any PuzzleElement sits below elementParent; Destroy takes effect at the end of
    /// the frame, so this stays true for the rest of the frame in which the piece is destroyed.
    /// </summary>
    public bool IsElementAttached { get { return elementParent.GetComponentInChildren<PuzzleElement>() != null; } }

    /// <summary>
    /// When false, the next attach plays no appear sound; the two non-menu overloads set it to
    /// true, and the setter lets callers silence the next attach again.
    /// </summary>
    bool spawnedOnce = false;
    public bool SpawnedOnce
    {
        set
        {
            spawnedOnce = value;
        }
    }

    /// <summary>
    /// Delay range in seconds before the appear sound, so pieces spawned together do not all sound
    /// at the same moment.
    /// </summary>
    float rangeMin = 0.25f;
    float rangeMax = 0.5f;

    public void ReattachLastElement(Vector3 scaling, Quaternion _rotation)
    {

        AttachElement(lastSpawnedElementSetup, scaling, _rotation);

    }

    /// <summary>
    /// The root and child 1 local scales are read before SetParent and written back after it, so
    /// the piece keeps the factory's sizes under a possibly scaled parent.
    /// </summary>
    public void AttachElement(PuzzleElementSetup elementSetup,  Vector3 additionalScaling, Quaternion _rotation)
    {
        if (PuzzleElementFactory.Instance != null && cylinder != null)
        {
            PuzzleElementFactory.Instance.SetSolidMaterial(cylinder);
        }

        lastSpawnedElementSetup = elementSetup;

        DestroyAttachedElement();

        var origin = elementParent.localPosition;
        // The parent hangs at -0.9 in local y and tilts by a random angle between -5 and 5 degrees
        // about z, so each new piece starts slightly askew.
        origin.y = -0.9f;
        elementParent.localPosition = origin;
        elementParent.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-5f, 5f));

        GameObject instantiatedElement = PuzzleElementFactory.Instance.GetElement(elementSetup, false);

        var locScale = instantiatedElement.transform.localScale;
        var legScale = instantiatedElement.transform.GetChild(1).localScale;
        
        instantiatedElement.transform.SetParent(elementParent);
        instantiatedElement.transform.position = elementParent.position;

        instantiatedElement.transform.localScale = locScale;
        instantiatedElement.transform.GetChild(1).localScale = legScale;

        #region ScaleAdjustments based on drag aspects
        // The root scales by the factory's drag adjustment, and child 0 scales component-wise by
        // additionalScaling: a child 0 scale of (1, 1, 1) with (1.2, 1, 0.8) becomes (1.2, 1,
        // 0.8). The rotation is then applied to child 0 in world space.
        var locScaleAd = instantiatedElement.transform.localScale * PuzzleElementFactory.Instance.DragScaleAdjustment;
        var visualScaleAd = Vector3.Scale(instantiatedElement.transform.GetChild(0).localScale, additionalScaling);
        instantiatedElement.transform.localScale = locScaleAd;
        instantiatedElement.transform.GetChild(0).localScale = visualScaleAd;

        instantiatedElement.transform.GetChild(0).rotation = _rotation;
        #endregion

        instantiatedElement.GetComponent<ConfigurableJoint>().connectedBody = elementParent.GetComponent<Rigidbody>();

        // The piece stays kinematic until its joint anchor is set at the end of the frame.
        instantiatedElement.GetComponent<Rigidbody>().isKinematic = true;

        StartCoroutine(ActionAfterEndOfFrame(() =>
        {
            RaycastHit hit;

            int layerMask = LayerMask.GetMask("RopeAnchorTarget");

            // The ray starts ten units above child 0 and runs twenty down, so it finds a
            // RopeAnchorTarget collider from ten above to ten below. The hit point, in the piece's
            // local space, becomes the joint anchor and the centre of mass moves one unit down;
            // only then do both bodies turn non-kinematic. On a miss they stay kinematic.
            if(Physics.Raycast(new Ray(instantiatedElement.transform.GetChild(0).position+ Vector3.up * 10, -Vector3.up ), out hit, 20 , layerMask))
            {
                instantiatedElement.GetComponent<ConfigurableJoint>().anchor = instantiatedElement.transform.InverseTransformPoint(hit.point);
                instantiatedElement.GetComponent<Rigidbody>().centerOfMass = Vector3.down;
                instantiatedElement.GetComponent<Rigidbody>().isKinematic = false;
                elementParent.GetComponent<Rigidbody>().isKinematic = false;

            }
            else
            {
                Debug.LogError("Couldn't hit element. This shouldn't happen.");
            }
        }));

        instantiatedElement.GetComponent<PuzzleElement>().relatedElementAttachmentHelper = this;

        // The dragger gets the same scale and rotation the piece was built with.
        instantiatedElement.GetComponent<PuzzleElementDraggerRebuild>().Scaling = additionalScaling;
        instantiatedElement.GetComponent<PuzzleElementDraggerRebuild>().Rotation = _rotation;

        // The appear sound is skipped in menu mode and for the first spawn.
        if (PuzzleSceneManager.Instance.draggingMode != PuzzleSceneManager.DraggingMode.menu && spawnedOnce)
        {
            DOVirtual.DelayedCall(UnityEngine.Random.Range(rangeMin, rangeMax), () =>
            {
                if (WK_Sounds_Scene.Instance != null)
                {
                    WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.DragAppear);
                }
            });
        }


        spawnedOnce = true;

    }


    IEnumerator ActionAfterEndOfFrame(Action action)
    {
        yield return new WaitForEndOfFrame();
        
        action();

    }

    public void ResetElementPosition()
    {
        elementParent.transform.localPosition = Vector3.zero;
    }

    public void FreezeElement(bool freeze)
    {
        elementParent.GetComponent<Rigidbody>().isKinematic = freeze;
    }

    public void ReattachLastElement()
    {

        AttachElement(lastSpawnedElementSetup);

    }

    /// <summary>
    /// Plain attach with no scaling and no anchor raycast; the parent turns non-kinematic straight
    /// away, and the piece's own Rigidbody is left as the factory made it.
    /// </summary>
    public void AttachElement(PuzzleElementSetup elementSetup)
    {

        if (PuzzleElementFactory.Instance != null && cylinder != null)
        {
            PuzzleElementFactory.Instance.SetSolidMaterial(cylinder);
        }

        lastSpawnedElementSetup = elementSetup;

        DestroyAttachedElement();

        Vector3 origin = elementParent.localPosition;
        origin.y = -0.9f;
        elementParent.localPosition = origin;
        elementParent.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-5f, 5f));
        elementParent.GetComponent<Rigidbody>().isKinematic = false;

        GameObject instantiatedElement = PuzzleElementFactory.Instance.GetElement(elementSetup, false);
        var locScale = instantiatedElement.transform.localScale;
        var legScale = instantiatedElement.transform.GetChild(1).localScale;
        instantiatedElement.transform.SetParent(elementParent);
        instantiatedElement.transform.position = elementParent.position;
        instantiatedElement.transform.localScale = locScale;
        instantiatedElement.transform.GetChild(1).localScale = legScale;

        instantiatedElement.GetComponent<ConfigurableJoint>().connectedBody = elementParent.GetComponent<Rigidbody>();

        instantiatedElement.GetComponent<PuzzleElement>().relatedElementAttachmentHelper = this;

        if(PuzzleSceneManager.Instance.draggingMode != PuzzleSceneManager.DraggingMode.menu && spawnedOnce)
        {
            DOVirtual.DelayedCall(UnityEngine.Random.Range(rangeMin, rangeMax), () =>
            {
                if (WK_Sounds_Scene.Instance != null)
                {
                    WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.DragAppear);
                }
            });
        }
       

        spawnedOnce = true;
    }

    public void ReattachLastElement(ChapterButtonsType type)
    {

        AttachElement(lastSpawnedElementSetup, type);

    }

    /// <summary>
    /// Menu attach without scale restoring; the appear sound always plays, and spawnedOnce is
    /// neither read nor set here.
    /// </summary>
    public void AttachElement(PuzzleElementSetup elementSetup, ChapterButtonsType type)
    {

        if (PuzzleElementFactory.Instance != null && cylinder != null)
        {
            PuzzleElementFactory.Instance.SetSolidMaterial(cylinder);
        }

        lastSpawnedElementSetup = elementSetup;

        DestroyAttachedElement();

        Vector3 origin = elementParent.localPosition;
        origin.y = -0.9f;
        elementParent.localPosition = origin;
        elementParent.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-5f, 5f));
        elementParent.GetComponent<Rigidbody>().isKinematic = false;

        GameObject instantiatedElement = PuzzleElementFactory.Instance.GetElement(elementSetup, false);

        instantiatedElement.transform.SetParent(elementParent);
        instantiatedElement.transform.position = elementParent.position;

        instantiatedElement.GetComponent<ConfigurableJoint>().connectedBody = elementParent.GetComponent<Rigidbody>();

        instantiatedElement.GetComponent<PuzzleElement>().relatedElementAttachmentHelper = this;

        DOVirtual.DelayedCall(UnityEngine.Random.Range(rangeMin, rangeMax), () =>
        {
            if (WK_Sounds_Scene.Instance != null)
            {
                WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.DragAppear);
            }
        });

        // Registration waits 0.01 s, so MenuManager gets the piece a moment after it has been
        // parented.
        DOVirtual.DelayedCall(0.01f, () =>
        {
            MenuManager.Instance.RegisterMe(instantiatedElement, type);
        });

    }



    /// <summary>
    /// Freezes the piece's parent and moves it back to its local origin before the piece goes, so
    /// the next attach starts from rest; the attach methods make that parent elementParent.
    /// </summary>
    public void DestroyAttachedElement()
    {
        PuzzleElement attachedElement = elementParent.GetComponentInChildren<PuzzleElement>();
        if (attachedElement != null)
        {
            attachedElement.transform.parent.GetComponent<Rigidbody>().isKinematic = true;
            attachedElement.transform.parent.localPosition = Vector3.zero;
            Destroy(attachedElement.gameObject);
        }
    }
}

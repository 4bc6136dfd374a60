/*
 * Lets the player drag a puzzle piece that hangs from a rope and drop it onto other puzzle
 * elements. A tap starts a force-driven pull on the rope that stretches and tilts the piece; once
 * the rope stretches past a threshold, or the finger moves far enough, the piece is torn off and
 * then follows the finger directly. While it moves freely, a box cast from the perspective camera
 * collects the elements underneath, and a pulsing scale tells the player something is there. On
 * touch end, a piece still on the rope springs back, while a freed piece freezes and passes the
 * collected elements to the overridable HandleMatching, which can use the shared return
 * animations. FixedUpdate drives both drag modes and a random pendulum nudge while the piece is
 * idle.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(Rigidbody))]
[RequireComponent (typeof(PuzzleElement))]
public class PuzzleElementDragger : TouchBehaviour
{
    /// <summary>
    /// Scaled by 0.01 when the touch ray hits the orthographic raycast layer, so one unit of offset
    /// gives a force of 20, and by 0.0001 otherwise, giving 0.2.
    /// </summary>
    private const float DRAG_FORCE = 2000f;
    protected Vector3 initialPosition;
    protected Vector3 initialLocalRotation;
    protected Vector3 initialLocalScale;
    /// <summary>
    /// Child scales are captured in Start so StopMatchingIndicator can restore them exactly after
    /// the pulse.
    /// </summary>
    protected Vector3 initialFirstChildLocalScale;
    protected Vector3 initialSecondChildLocalScale;

    protected Rigidbody rb;
    protected PuzzleElement puzzleElement;

    private Transform ropeAnchor;
    private Transform ropeOrigin;

    private ConfigurableJoint elementJoint;
    private ConfigurableJoint ropeJoint;

    private Vector3 touchStartPositionOnDraggingPlane;
    /// <summary>
    /// Screen position of the touch at tap time. It is the fallback drag target, and it is the
    /// reference for measuring finger travel when deciding to tear the piece off.
    /// </summary>
    private Vector2 dragStartPoint = Vector2.zero;

    /// <summary>
    /// The two drag modes: on the rope until torn off, then free. Touch end clears both.
    /// </summary>
    private bool isDraggingFreely = false;
    private bool isDraggingOnChain = false;

    private float currentRopeLength;

    private CamSourceType _camSourceType = CamSourceType.orthographic;

    /// <summary>
    /// Extra rope length beyond the idle length that tears the piece off. It is also the divisor
    /// that normalizes the stretch, so the stretch scale reaches full strength exactly at tear-off.
    /// </summary>
    private const float PULL_OFF_DRAGGING_THRESHOLD = 0.22f;
    /// <summary>
    /// Offset in the screen plane from the piece centre to the grabbed point, so the grabbed point
    /// follows the finger. It is zeroed once the piece is torn off.
    /// </summary>
    private Vector3 touchOffset;

    private const float ROPE_STIFFNESS = 0.5f;
    private LayerMask ignoreCol01, ignoreCol02;
    private float ropeIdleLength;
    private PuzzleElementSetup mySetup;
    /// <summary>
    /// Depth from the orthographic camera to the piece, taken in Start. Free dragging places the
    /// piece this far along the touch ray.
    /// </summary>
    private float rayDistance;
    private Camera perspectiveCam;
    private Camera orthoCam;
    private PuzzleElement otherPuzzleElement;
    /// <summary>
    /// Also reused as a fraction of screen height for tearing off. On a 1920-pixel-high screen,
    /// moving the finger more than 192 pixels from the tap point frees the piece.
    /// </summary>
    private const float X_STRETCH_STRENGTH = 0.1f;
    private const float Y_STRETCH_STRENGTH = 0.2f;
    private const float Z_STRETCH_STRENGTH = 0.2f;
    private const float RAYCAST_DISTANCE = 100f;

    private PuzzleElement[] otherPuzzleElements;

    private float correctOffsetX;
    private float timeToReattach;
    private float initialTimeToReattach = 2;

    /// <summary>
    /// Countdown to the next idle pendulum nudge, re-rolled to between 3.5 and 4.5 seconds.
    /// </summary>
    private float forceDelay;
    private float initialForceDelay = 4;
    private float forceStrength = 0.5f;


    /// <summary>
    /// Lets the pulse start and stop only when the found set changes between empty and non-empty,
    /// instead of restarting on every physics step.
    /// </summary>
    private bool indicatorRunning = false;
    private Coroutine indicator;

    protected override void Awake()
    {
        SetCamSourceType(_camSourceType);

        ActivateTapCheck();

        // NameToLayer returns a layer index, so the masks' value holds an index rather than a bit
        // mask. That is what IgnoreLayerCollision below takes.
        ignoreCol01 = LayerMask.NameToLayer("RaycastOrthographic");
        ignoreCol02 = LayerMask.NameToLayer("RaycastPerspective");

        rb = GetComponent<Rigidbody>();
        puzzleElement = GetComponent<PuzzleElement>();
        elementJoint = GetComponent<ConfigurableJoint>();

        Physics.IgnoreLayerCollision(ignoreCol01.value, ignoreCol02.value);
        
        // Offsets each piece's first nudge by up to half a second either way.
        forceDelay = initialForceDelay + UnityEngine.Random.Range(-0.5f, 0.5f);
        timeToReattach = initialTimeToReattach;
    }

    protected override void Start()
    {
        base.Start();

        // The piece needs at least two children; children 0 and 1 are the parts that pulse.
        initialFirstChildLocalScale = transform.GetChild(0).localScale;
        initialSecondChildLocalScale = transform.GetChild(1).localScale;

        if (PuzzleSceneManager.Instance.draggingMode == PuzzleSceneManager.DraggingMode.menu && MenuManager.Instance != null)
            MenuManager.Instance.RegisterMe(this.gameObject);

        ignoreCol01 = LayerMask.NameToLayer("RaycastOrthographic");
        ignoreCol02 = LayerMask.NameToLayer("RaycastPerspective");

        if (PuzzleSceneManager.Instance != null)
        {
            perspectiveCam = PuzzleSceneManager.Instance.PerspectiveCam;
            orthoCam = PuzzleSceneManager.Instance.OrthoCam;
        }

        if (orthoCam != null)
            rayDistance = transform.position.z - orthoCam.transform.position.z;

        // The parent is the rope anchor and must carry a ConfigurableJoint. Its linear limit at
        // Start is taken as the rope's rest length.
        ropeAnchor = transform.parent;
        ropeJoint = ropeAnchor.GetComponent<ConfigurableJoint>();
        ropeIdleLength = ropeJoint.linearLimit.limit;

        initialLocalRotation = transform.localRotation.eulerAngles;
        initialLocalScale = transform.localScale;

        // Rope length is measured between the anchor and this attachment helper's transform.
        ropeOrigin = puzzleElement.relatedElementAttachmentHelper.transform;
    }

    private void FixedUpdate()
    {
        if (isDraggingFreely)
            UpdateFreeDrag_Tag();

        if (isDraggingOnChain)
        {
            UpdateDrag();
            UpdateStretchingAndTilting();

            // Measures how far the rope anchor has been pulled from its attachment point.
            currentRopeLength = (ropeAnchor.position - ropeOrigin.position).magnitude;

            // Example: with an idle length of 1.0, a length of 1.25 exceeds 1.22 and tears the
            // piece off, whatever the finger travel.
            if (currentRopeLength > (ropeIdleLength + PULL_OFF_DRAGGING_THRESHOLD) || (Screen.height * X_STRETCH_STRENGTH) < (dragStartPoint - GetMyTouch().position).magnitude)
                PullElementOffTheRope();
        }

        // Runs on every step; the timer itself skips nudges while the piece is dragged.
        ForcePendulumTimer();
    }

    /// <summary>
    /// The chain flag is cleared and the stretched scale undone before the punch starts. Destroying
    /// the joint and unparenting then let the piece move freely in world space while the rope
    /// retracts.
    /// </summary>
    protected virtual void PullElementOffTheRope()
    {
        isDraggingOnChain = false;
        transform.localScale = initialLocalScale;
        // Punches by half the initial depth along z plus 0.5 along y, over 0.75 seconds.
        transform.DOPunchScale(Vector3.forward * initialLocalScale.z * 0.5f + Vector3.up * 0.5f, 0.75f, 10, 1);

        isDraggingFreely = true;

        Destroy(elementJoint);

        ((RopeBehaviour)GetComponentInParent(typeof(RopeBehaviour))).PullRopeBack();
        transform.SetParent(null);

        touchOffset = Vector3.zero;

        PuzzleSceneManager.Instance.OnElementPulledOff_Seq();

    }

    /// <summary>
    /// Pushes the piece toward the finger with a force proportional to the distance. If the touch
    /// ray hits the orthographic layer within 100 units, the hit point is the target; otherwise the
    /// tap point, projected to the piece's depth, is used with a hundredfold weaker force.
    /// </summary>
    private void UpdateDrag()
    {
        Vector3 point = this.orthoCam.ScreenToWorldPoint (this.dragStartPoint);
        point.z = this.transform.position.z;


        RaycastHit raycastHit;
        if (Physics.Raycast (this.orthoCam.ScreenPointToRay(GetMyTouch ().position), out raycastHit, RAYCAST_DISTANCE , 1 << LayerMask.NameToLayer ("RaycastOrthographic")))
        {
            if (this.isDraggingOnChain)
            {
                // Moves the target halfway toward touchStartPositionOnDraggingPlane before
                // computing the force.
                raycastHit.point += (this.touchStartPositionOnDraggingPlane - raycastHit.point) * 0.5f;
            }
            this.rb.AddForce ((raycastHit.point - (this.transform.position + this.touchOffset)) * DRAG_FORCE * 0.01f);
        }
        else
        {
            this.rb.AddForce ((point - (this.transform.position + this.touchOffset)) * DRAG_FORCE * 0.0001f);
        }
    }

    /// <summary>
    /// Each step moves the piece to the finger, turns it toward the camera, and refreshes
    /// otherPuzzleElements from a box cast. It does nothing without a touch or without both
    /// cameras.
    /// </summary>
    private void UpdateFreeDrag_Tag()
    {
        if (orthoCam != null && perspectiveCam != null && Input.touchCount > 0)
        {
            Ray ray = orthoCam.ScreenPointToRay(GetMyTouch().position); // Cast a ray from the orthographic camera to the touch point.

            // Sets the position directly rather than by force, so the piece tracks the finger
            // exactly.
            rb.position = GetFreeDragPos(ray);
            transform.LookAt(orthoCam.transform);
            // LookAt points forward at the camera; the 180° turn about local up makes forward
            // point away from it.
            transform.Rotate(Vector3.up, 180, Space.Self);

            // The world position of the first child, because its local position is relative to
            // this transform.
            Vector3 startPos = transform.TransformPoint(transform.GetChild(0).transform.localPosition);

            //Shoot Perspective Raycast (from object to deeper into projectable objects) to find atach points
            Ray ray1 = perspectiveCam.ScreenPointToRay(orthoCam.WorldToScreenPoint(startPos));
            float factor = .18f;
            // The box half-extents are 9% of the child box collider's width and height (0.18 ×
            // 0.5) and 100 deep. Only the perspective raycast layer is tested, and trigger
            // colliders are included.
            RaycastHit[] hits = Physics.BoxCastAll(ray1.origin, new Vector3(GetComponentInChildren<BoxCollider>().size.x * factor * 0.5f, GetComponentInChildren<BoxCollider>().size.y * factor * 0.5f, RAYCAST_DISTANCE),
                                                   ray1.direction, Quaternion.LookRotation(ray1.direction), RAYCAST_DISTANCE, 1 << LayerMask.NameToLayer("RaycastPerspective"), QueryTriggerInteraction.Collide);

            List<PuzzleElement> foundElements = new List<PuzzleElement>();
            // Sorting by distance and then reversing puts the farthest hit first, so index 0 of
            // the result is the deepest element.
            Array.Sort(hits, (h1, h2) => h1.distance.CompareTo(h2.distance));
            Array.Reverse(hits);

            foreach (RaycastHit hit in hits)
            {
                if (hit.collider != null)
                {
                    // Box colliders count when the element sits on the collider's object, mesh
                    // colliders when it sits on their parent. An element hit through several
                    // colliders appears more than once.
                    if (hit.collider is BoxCollider && hit.collider.GetComponent<PuzzleElement>())
                        foundElements.Add(hit.collider.GetComponent<PuzzleElement>());

                    if (hit.collider is MeshCollider && hit.collider.transform.parent.GetComponent<PuzzleElement>())
                        foundElements.Add(hit.collider.transform.parent.GetComponent<PuzzleElement>());
                }
            }

            if (foundElements != null && foundElements.Count <= 0 && indicatorRunning)
            {
                StopMatchingIndicator();
                indicatorRunning = false;
            }

            if (foundElements != null && foundElements.Count > 0 && !indicatorRunning)
            {
                StartMatchingIndicator();

                indicatorRunning = true;
            }

            // Kept from the last free-drag step, and used by HandleMatching when the touch ends.
            otherPuzzleElements = foundElements.ToArray();

        }

    }

    private void StartMatchingIndicator()
    {
        // Killing first keeps repeated starts from stacking tweens. The pulse yoyos between 100%
        // and 120% of the initial scale, 0.5 seconds each way, forever.
        transform.GetChild(0).DOKill();
        transform.GetChild(1).DOKill();


        transform.GetChild(0).DOScale(initialFirstChildLocalScale * 1.2f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
        transform.GetChild(1).DOScale(initialSecondChildLocalScale * 1.2f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
    }

    private void StopMatchingIndicator()
    {
        transform.GetChild(0).DOKill();
        transform.GetChild(1).DOKill();

        // Killing a tween mid-loop leaves an in-between scale, so the initial scales are written
        // back.
        transform.GetChild(0).transform.localScale = initialFirstChildLocalScale;
        transform.GetChild(1).transform.localScale = initialSecondChildLocalScale;
    }

    private Vector3 GetFreeDragPos(Ray ray)
    {
        // Moves the point 0.35 units back toward the camera from the piece's original depth.
        return ray.GetPoint(rayDistance) - orthoCam.transform.forward * 0.35f;
    }

    private void UpdateStretchingAndTilting()
    {
        // Tilts the piece so its up axis points at the rope origin.
        transform.up = ropeOrigin.position - transform.position;

        // Example: with an idle length of 1.0 and a current length of 1.11, the value is 0.11 /
        // 0.22 = 0.5. The target then adds 0.1 to y and takes 0.1 from z and 0.05 from x.
        _scaleValue = Mathf.Max(currentRopeLength - ropeIdleLength, 0) / PULL_OFF_DRAGGING_THRESHOLD;

        _strechedScale = initialLocalScale +
                        Vector3.up * _scaleValue * Y_STRETCH_STRENGTH -
                        Vector3.forward * _scaleValue * Z_STRETCH_STRENGTH -
                        Vector3.right * _scaleValue * X_STRETCH_STRENGTH ;

        // Inside FixedUpdate, deltaTime is the fixed step; at 0.02 the scale moves 20% of the way
        // to the target each step.
        transform.localScale = Vector3.Lerp(transform.localScale, _strechedScale, Time.deltaTime * 10);
    }

    
    private Vector3 _strechedScale;
    private float _scaleValue;

    /// <summary>
    /// Starts the rope drag. High drag, frozen rotation and no gravity leave the drag force as the
    /// main motion. The joint's angular X and Y are freed so the piece can swing while stretched.
    /// </summary>
    protected override void ActionOnTap()
    {
        touchOffset = Ortho_TouchRayHit(GetMyTouch()).point - transform.position;
        // Z is dropped so the offset lies only in the screen plane.
        touchOffset.z = 0;
        dragStartPoint = GetMyTouch().position;

        rb.drag = 30;
        rb.freezeRotation = true;

        elementJoint.angularXMotion = ConfigurableJointMotion.Free;
        elementJoint.angularYMotion = ConfigurableJointMotion.Free;

        rb.isKinematic = false;
        rb.useGravity = false;
        
        isDraggingOnChain = true;

        PuzzleSceneManager.Instance.DragElementTouched_Seq(GetComponentInParent<PuzzleElementAttachmentHelper>());
        PuzzleSceneManager.Instance.AddDragElement(this);
    }

    /// <summary>
    /// A piece still on the rope springs back; a freed piece is frozen and passed to
    /// HandleMatching.
    /// </summary>
    protected override void ActionOnTouchEnd()
    {
        bool matching = false;

        float scaleYval = 1;

        if (isDraggingOnChain)
        {
            // The stretched height is read before the scale is reset, so both the anchor punch and
            // the release impulse grow with the stretch.
            scaleYval = transform.localScale.y;
            transform.localScale = initialLocalScale;

            ropeAnchor.DOPunchScale(Vector3.up * (scaleYval - initialLocalScale.y), 0.5f, 10, 1);
        
            // Despite its name, this flag marks the on-rope path and selects the spring-back
            // branch below instead of HandleMatching.
            matching = true;

            elementJoint.angularXMotion = ConfigurableJointMotion.Locked;
            elementJoint.angularYMotion = ConfigurableJointMotion.Locked;

        }
        else
        {
            // Disables every child box collider of the released piece before matching.
            foreach (BoxCollider _collider in GetComponentsInChildren<BoxCollider>())
                _collider.enabled = false;

            // Only resets tweens if any are running on the transform.
            if (DOTween.IsTweening(transform))
                StopAndResetDotweenAnimations();
        }

        // Shared reset for both paths.
        rb.useGravity = true;
        isDraggingOnChain = false;
        isDraggingFreely = false;
        rb.drag = 0;
        rb.freezeRotation = false;

        puzzleElement.ChangeRendererLayer("RaycastOrthographic");

        StopMatchingIndicator();
        indicatorRunning = false;

        if(!matching)
        {
            // Kinematic holds the piece still while HandleMatching decides its fate, using the
            // elements found in the last free-drag step.
            rb.isKinematic = true;
            HandleMatching(otherPuzzleElements);
        }
        else
        {
            // Example: a stretched height of 1.3 against an initial 1.0 gives a velocity change of
            // 9 along the piece's up, toward the rope origin.
            rb.AddForce(transform.up * (scaleYval - initialLocalScale.y) * 30f, ForceMode.VelocityChange);
            PuzzleSceneManager.Instance.RemoveDragElement(this);
        }
    }
    /// <summary>
    /// Does nothing here; subclasses decide what a drop means.
    /// </summary>
    protected virtual void HandleMatching(PuzzleElement[] puzzleElements) { }

    /// <summary>
    /// Sends a wrongly placed piece home. Only the first child box and mesh colliders are disabled.
    /// After a 1-second rotation shake, the piece moves to the rope origin in 0.35 seconds while
    /// straightening over 0.25 seconds, and the incorrect match is reported. Then the helper
    /// reattaches a piece and this object is destroyed.
    /// </summary>
    protected void MoveElementBack()
    {
        if (GetComponentInChildren<BoxCollider>())
            GetComponentInChildren<BoxCollider>().enabled = false;

        if (GetComponentInChildren<MeshCollider>())
            GetComponentInChildren<MeshCollider>().enabled = false;


        transform.LookAt(PuzzleSceneManager.Instance.OrthoCam.transform);
        transform.Rotate(Vector3.up, 180, Space.Self);

        PuzzleSceneManager.Instance.ResetMatchCombo();

        if (WK_Sounds_Scene.Instance != null)
            WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.WrongSoft);

        transform.DOPunchRotation(new Vector3(0, 35, 0), 1, 5, 1).OnComplete(() =>
        {
            transform.DOMove(ropeOrigin.position, 0.35f, false).OnComplete(() =>
            {
                puzzleElement.relatedElementAttachmentHelper.ReattachLastElement();
                Destroy(gameObject);
            });

            transform.DOLocalRotate(initialLocalRotation, 0.25f);

            PuzzleSceneManager.Instance.OnIncorrectMatch();

            if (WK_Sounds_Scene.Instance != null)
                WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.PlacedIncorrectly);
        });
    }

    /// <summary>
    /// Same sequence as the overload above, but passes the given scale and rotation on to the
    /// reattachment.
    /// </summary>
    protected void MoveElementBack(Vector3 _scaling, Quaternion _rotation)
    {
        if (GetComponentInChildren<BoxCollider>())
            GetComponentInChildren<BoxCollider>().enabled = false;

        if (GetComponentInChildren<MeshCollider>())
            GetComponentInChildren<MeshCollider>().enabled = false;


        transform.LookAt(PuzzleSceneManager.Instance.OrthoCam.transform);
        transform.Rotate(Vector3.up, 180, Space.Self);

        PuzzleSceneManager.Instance.ResetMatchCombo();

        if (WK_Sounds_Scene.Instance != null)
            WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.WrongSoft);

        transform.DOPunchRotation(new Vector3(0, 35, 0), 1, 5, 1).OnComplete(() =>
        {
            transform.DOMove(ropeOrigin.position, 0.35f, false).OnComplete(() =>
            {
                puzzleElement.relatedElementAttachmentHelper.ReattachLastElement(_scaling, _rotation);

                Destroy(gameObject);
            });

            transform.DOLocalRotate(initialLocalRotation, 0.25f);

            PuzzleSceneManager.Instance.OnIncorrectMatch();

            if (WK_Sounds_Scene.Instance != null)
                WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.PlacedIncorrectly);
        });
    }

    /// <summary>
    /// Menu return: same animation, but the match combo is not reset, and the reattached piece gets
    /// the type from this object's MenuDraggerInfo.
    /// </summary>
    protected void ReattachMenuElement(ChapterButtonsType type)
    {
        if (GetComponentInChildren<BoxCollider>())
            GetComponentInChildren<BoxCollider>().enabled = false;

        if (GetComponentInChildren<MeshCollider>())
            GetComponentInChildren<MeshCollider>().enabled = false;

        transform.LookAt(PuzzleSceneManager.Instance.OrthoCam.transform);
        transform.Rotate(Vector3.up, 180, Space.Self);

        if (WK_Sounds_Scene.Instance != null)
            WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.WrongSoft);

        transform.DOPunchRotation(new Vector3(0, 35, 0), 1, 5, 1).OnComplete(() =>
        {
            transform.DOMove(ropeOrigin.position, 0.35f, false).OnComplete(() =>
            {
                puzzleElement.relatedElementAttachmentHelper.ReattachLastElement(GetComponent<MenuDraggerInfo>().Type);
                Destroy(gameObject);
            });

            transform.DOLocalRotate(initialLocalRotation, 0.25f);

            PuzzleSceneManager.Instance.OnIncorrectMatch();

            if (WK_Sounds_Scene.Instance != null)
                WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.PlacedIncorrectly);
        });
    }

    protected virtual void MatchElement(PuzzleElement matchedElement) { }
    protected virtual void MatchElement(Transform matchedElement) { }

    /// <summary>
    /// Kills every tween on the transform and restores the initial scale; subclasses add further
    /// resets.
    /// </summary>
    protected virtual void StopAndResetDotweenAnimations()
    {
        transform.DOKill();
        transform.localScale = initialLocalScale;
    }

    /// <summary>
    /// Replaces only the x of the main texture offset on the first child mesh renderer's material,
    /// keeping y.
    /// </summary>
    private void SetUVOffset(float value)
    {
        Vector2 uvoffset = new Vector2(value, ((MeshRenderer)gameObject.GetComponentInChildren(typeof(MeshRenderer))).material.mainTextureOffset.y);
        ((MeshRenderer)gameObject.GetComponentInChildren(typeof(MeshRenderer))).material.mainTextureOffset = uvoffset;
    }

    /// <summary>
    /// The countdown runs even while the piece is dragged, so an overdue nudge fires on the first
    /// idle step. The impulse is a random amount up to 0.5 along local right, in the direction of
    /// the current x velocity, which reinforces the swing; Unity's Mathf.Sign gives +1 for zero.
    /// </summary>
    private void ForcePendulumTimer()
    {
        forceDelay -= Time.deltaTime;

        if (forceDelay <= 0 && !isDraggingFreely && !isDraggingOnChain)
        {
            rb.AddRelativeForce(Vector3.right * UnityEngine.Random.Range(0, forceStrength) * Mathf.Sign(rb.velocity.x), ForceMode.Impulse);
            forceDelay = initialForceDelay + UnityEngine.Random.Range(-0.5f, 0.5f);
        }
    }

    /// <summary>
    /// Counts down from two seconds, then sends the piece back with MoveElementBack.
    /// </summary>
    private void CheckIfOnScreen()
    {
        timeToReattach -= Time.deltaTime;
        if (timeToReattach <= 0)
        {
            Debug.Log("Resetting Object");
            MoveElementBack();
        }
    }


}

/*
 * Base class for objects that react to touches hitting their own colliders. Subclasses choose
 * checks in Awake through the Activate methods. Start then chains the matching handlers into one
 * delegate that Update runs each frame, and the end handler is always added. The tap and end
 * handlers share one tracked finger id, with -1 for none, while swipe tracking keeps a per-finger
 * list. All of them decide hits through RayCheck, against the perspective or orthographic camera
 * set by SetCamSourceType.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchBehaviour : MonoBehaviour {
    private delegate void TouchCheck();

    private TouchCheck CheckForTouches ;
    
    /// <summary>
    /// A struct stored in a List, so entries are changed by copying out, editing and writing back,
    /// as TouchingSwipe does.
    /// </summary>
    public struct TouchInfo 
	{
		public int fingerID;
		public bool _swipeTouching;

		public TouchInfo(int newID, bool newSwipe) 
		{
			fingerID = newID;
			_swipeTouching = newSwipe;
		}
	}

    private int fingerID = -1;
	public int FingerID{
		get{return fingerID;}
	}

	private CamSourceType camSource;

    private bool tapCheck = false;

    private bool stayCheck = false;

    private bool swipeCheck = false;
    private bool swipeTouching = false;

	private List<TouchInfo> touchInfos = new List<TouchInfo>();

	protected virtual void Awake(){}

	protected virtual void Start () 
	{
        if (tapCheck)
        {
            // Flags must be set before Start runs. Activating a check later has no effect because
            // the delegate is built only here.
            CheckForTouches += TouchingTap;
        }
        if (swipeCheck)
        {
            CheckForTouches += TouchingSwipe;
        }

        CheckForTouches += TouchingEnd;
	}

    void Update()
    {
		// All touch handling pauses while the paywall is visible over the menu.
		if(PuzzleSceneManager.Instance.DraggingType == PuzzleSceneManager.DraggingMode.menu && PaywallManager.Instance.Visible)
			return;
		
        if (CheckForTouches != null)
            CheckForTouches();
    }

    protected virtual  void TouchingTap()
    {
		// Only one finger is tracked at a time: further taps are ignored until TouchingEnd clears
		// the id.
		if (Input.touchCount > 0 && fingerID == -1)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began && RayCheck(touch))
                {
                    fingerID = touch.fingerId;
                    ActionOnTap();
                    break;
                }
            }
        }
    }

	int IndexOfTouchInfo(int _fingerID)
	{
		int counter = -1;

		foreach (TouchInfo info in touchInfos) {
			counter++;

			if (info.fingerID == _fingerID)
				return counter;
		}

		return -1;
	}

    protected virtual void TouchingSwipe()
    {
        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
			{
				// Example: a finger that begins on the object is stored as touching, so nothing
				// fires until it moves off and back on. A finger that begins elsewhere fires on
				// its first move onto the object.
				int infoIndex = IndexOfTouchInfo(touch.fingerId);

				if (infoIndex >= 0) {

					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {

						// Ended and canceled touches are removed, so a reused finger id starts anew.
						touchInfos.RemoveAt(infoIndex);
					} else {
						if (touch.phase == TouchPhase.Moved && !RayCheck (touch)) {
							if (touchInfos [infoIndex]._swipeTouching) {
								TouchInfo temp = touchInfos [infoIndex];
								temp._swipeTouching = false;
								touchInfos [infoIndex] = temp;
							}
						}

						if (touch.phase == TouchPhase.Moved && RayCheck (touch)) {
							if (!touchInfos[infoIndex]._swipeTouching) {
								ActionOnTouchSwipe();
								TouchInfo temp = touchInfos [infoIndex];
								temp._swipeTouching = true;
								touchInfos [infoIndex] = temp;
							}
						}
					}
				} else {
					if (touch.phase == TouchPhase.Began && RayCheck (touch)) {
						// Touches first seen in a later phase than Began are never added.
						touchInfos.Add (new TouchInfo (touch.fingerId, true));
					} else if (touch.phase == TouchPhase.Began && !RayCheck (touch)) {
						touchInfos.Add (new TouchInfo (touch.fingerId, false));
					}
				}
            }
        }
    }

    protected virtual void TouchingEnd()
    {
        // Clears the tracked finger only when it ends or is cancelled, so ActionOnTouchEnd fires
        // once per tap.
        if (Input.touchCount > 0 && fingerID != -1)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.fingerId == fingerID)
                {
					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    {
                        ActionOnTouchEnd();
                        fingerID = -1;
                        swipeTouching = false;
                        break;
                    }
                }
            }
        }
    }

    public bool RayCheck(Touch touch)
    {
		if (PuzzleSceneManager.Instance != null) 
		{
			// Placeholder ray. With a source type other than perspective or orthographic, the mask
			// stays 0 and the raycast below hits nothing.
			Ray ray = new Ray (Vector3.zero, Vector3.up);
			RaycastHit hit;

			int layerMask = 0;

			if(camSource == CamSourceType.perspective)
			{
				layerMask = 1 << LayerMask.NameToLayer ("RaycastPerspective");
				ray = PuzzleSceneManager.Instance.PerspectiveCam.ScreenPointToRay (touch.position);
			}
			if(camSource == CamSourceType.orthographic)
			{
				layerMask = 1 << LayerMask.NameToLayer ("RaycastOrthographic");
				ray = PuzzleSceneManager.Instance.OrthoCam.ScreenPointToRay (touch.position);
			}

			// Only the nearest hit within 100 units on the chosen layer counts, so a closer
			// collider of another object blocks this one.
			if(Physics.Raycast (ray.origin, ray.direction, out hit, 100, layerMask))
			{
				// A hit counts when a box or mesh collider sits on this object or on a direct
				// child. Mesh colliders also count anywhere in a hierarchy whose root is this
				// object. Other collider types never count.
				if (hit.collider is BoxCollider && hit.collider.gameObject.GetInstanceID () == gameObject.GetInstanceID ()) 
				{
					Debug.DrawLine (ray.origin, hit.point, Color.red);
					return true;
				} 
				else if (hit.collider is BoxCollider && hit.collider.transform.parent != null && hit.collider.gameObject.transform.parent.gameObject.GetInstanceID () == gameObject.GetInstanceID ()) 
				{
					Debug.DrawLine (ray.origin, hit.point, Color.red);
					return true;
				}
				else if (hit.collider is MeshCollider && hit.collider.gameObject.GetInstanceID () == gameObject.GetInstanceID ()) 
				{
					Debug.DrawLine (ray.origin, hit.point, Color.red);
					return true;
				} 
				else if (hit.collider is MeshCollider && hit.collider.transform.parent != null && hit.collider.gameObject.transform.parent.gameObject.GetInstanceID () == gameObject.GetInstanceID ()) 
				{
					Debug.DrawLine (ray.origin, hit.point, Color.red);
					return true;
				}
				else if (hit.collider is MeshCollider && hit.collider.transform.root.gameObject.GetInstanceID () == gameObject.GetInstanceID ()) 
				{
					Debug.DrawLine (ray.origin, hit.point, Color.red);
					return true;
				}
			}
			else
				return false;
		}
		else
			return false;


        return false;
    }

    public void ActivateTapCheck()
    {
        tapCheck = true;
    }
    public void ActivateStayCheck()
    {
        stayCheck = true;
    }
    public void ActivateSwipeCheck()
    {
        swipeCheck = true;
    }

    public void SetCamSourceType(CamSourceType type)
    {
        camSource = type;
    }

    protected virtual void ActionOnTap()
    {
    }
    protected virtual void ActionOnTouchEnd() 
    {
    }
    protected virtual void ActionOnTouchSwipe()
    {
    }

    /// <summary>
    /// With no touch of that finger, also with no touches at all, the not-found marker is returned.
    /// </summary>
    public Touch GetTouchByFingerID(int _fingerID)
    {
        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.fingerId == _fingerID)
                {
                    return touch;
                }
            }
        }

        // Callers recognise the miss by fingerId being -1.
        return new Touch() { fingerId = -1 };
    }

	public Touch GetMyTouch()
	{
		// With one touch, or none, the first touch is returned whatever its finger id. With
		// several, the first one also stands in when the tracked finger is absent, so callers need
		// at least one active touch.
		if (Input.touchCount > 1) {
			foreach (Touch touch in Input.touches) {
				if (touch.fingerId == fingerID) {
					return touch;
				}
			}
		} else
			return Input.GetTouch(0);

		return Input.GetTouch(0);
	}

    public RaycastHit Ortho_TouchRayHit(Touch touch)
    {
        RaycastHit hit;
        Ray ray = PuzzleSceneManager.Instance.OrthoCam.ScreenPointToRay(touch.position);
        // With no hit the returned RaycastHit is default, so its collider is null.
        Physics.Raycast(ray, out hit, 100f, 1 << LayerMask.NameToLayer("RaycastOrthographic"));

        return hit;

    }
    public RaycastHit Persp_TouchRayHit(Touch touch)
    {
		RaycastHit hit;
		Ray ray = PuzzleSceneManager.Instance.PerspectiveCam.ScreenPointToRay(touch.position);
        Physics.Raycast(ray, out hit, 100f, 1 << LayerMask.NameToLayer("RaycastPerspective"));

        return hit;

    }
}

/*
 * Spins an object, or its first two children, at a constant rate around axes chosen by boolean
 * flags, or eases it toward a fixed orientation. Update calls whatever the Rotating delegate
 * holds. SetCustomRotate adds the spin; SetRotateToCamera removes it and starts a coroutine
 * instead.
 */
using UnityEngine;
using System.Collections;

public class ContinuousTurning : MonoBehaviour {
	[UnityEngine.SerializeField]
	private float additionalSpeed = 0;
	private delegate void MyDelegate();

	private MyDelegate Rotating;

	private float AdditionalSpeed
	{
		set{additionalSpeed = value;}
		get{return additionalSpeed;}
	}
	public bool right = false;
	public bool up = true;
	public bool forward = false;
	public bool local = true;
	public bool clockwise = true;
	public bool childObject = false;
	[SerializeField]
	private bool useCustomRotating = false;

	private const float speed = 15;

	bool rotateToCam = false;
	GameObject target = null;

	private Coroutine turning = null;

	// Use this for initialization
	void Start () {
		if(useCustomRotating) SetCustomRotate();
	}

	private void OnEnable()
	{
		// Deactivating the GameObject stops its coroutines, so the turn is restarted when it comes
		// back.
		if(rotateToCam)
		{
			StartTurningRoutine();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Rotating != null)
			Rotating();
	}

	public void SetCustomRotate()
	{
		// Each call adds another subscription, so two calls make the spin run twice per frame.
		Rotating += CustomRotate;	
	}

	private void CustomRotate()
	{
		// Axis flags combine: right and up both set gives the unnormalised axis (1,1,0). The rate
		// is (15 + additionalSpeed) degrees per second, negated when not clockwise.
		Vector3 dir = new Vector3(right ? 1 : 0,up ? 1 : 0 ,forward ? 1 : 0);

		if(!childObject)transform.Rotate(dir,Time.deltaTime * (speed + additionalSpeed) * (clockwise ? 1 : -1),local ? Space.Self : Space.World);

		else if(childObject)
		{
			transform.GetChild(0).transform.Rotate(dir,Time.deltaTime * (speed + additionalSpeed) * (clockwise ? 1 : -1),local ? Space.Self : Space.World);
			transform.GetChild(1).transform.Rotate(dir,Time.deltaTime * (speed + additionalSpeed) * (clockwise ? 1 : -1),local ? Space.Self : Space.World);
		}
	}


	public void SetRotateToCamera(GameObject target)
	{
		this.rotateToCam = true;
		this.target = target;

		Rotating -= CustomRotate;
		this.enabled = true;
		StartTurningRoutine();
	}

	private void StartTurningRoutine()
	{
		if(turning != null)
			StopCoroutine(turning);
		
		turning = StartCoroutine(TurningRoutine());
	}

	IEnumerator TurningRoutine()
	{
		float routineSpeed = speed * UnityEngine.Random.Range(0.5f, 0.8f);

		while(true)
		{
			// Lerps toward the identity orientation with a factor of deltaTime times 7.5 to 12 (15
			// scaled by 0.5 to 0.8), so the turn slows as it nears.
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.forward, Vector3.up), Time.deltaTime * routineSpeed);
			yield return null;
		}
	}
}

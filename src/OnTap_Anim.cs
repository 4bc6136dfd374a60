/*
 * Runs a subclass animation when this object is tapped. An animating flag blocks further taps
 * until the subclass calls ReactivateAnimation.
 */
using UnityEngine;

public class OnTap_Anim : TouchBehaviour
{
	[SerializeField]
	public CamSourceType _camSourceType;

	[SerializeField]
	public bool externalTrigger = false; // otherwise Animate()

	private bool animating = false;

	protected override void Awake()
	{
		// Set in Awake because the base Start reads this flag to subscribe the tap handler.
		ActivateTapCheck ();

		SetCamSourceType (_camSourceType);
	}

	protected override void ActionOnTap()
	{
		if (!externalTrigger)
			Animate ();
	}

	private void Animate()
	{
		if (!animating) 
		{
			animating = true;
			BaseAnimCalcs ();
		}
	}

	public void ReactivateAnimation()
	{
		animating = false;
	}

	virtual public void BaseAnimCalcs(){}
}

using UnityEngine;
using DG.Tweening;
using Assets.Scripts.some.different.scripts;

/// <summary>
/// Squashes a chosen transform with a short scale punch when tapped, playing a sound. The target is
/// wobbleObject if set, else the parent when wobbleParent is on, else this object.
/// </summary>
public class Wobble : OnTap_Anim 
{
	[Header("Specify Target Wobble Transform If Needed.")]
	public Transform wobbleObject = null;
	public bool wobbleParent = false;

	public override void BaseAnimCalcs() 
	{
		Transform t = GetTransformToWobble();

		if(!DOTween.IsTweening(t))
		{
			if(WK_Sounds_Scene.Instance != null)
				WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.Bing05);

			// Punches toward 80 percent of the current scale: a local scale of 2 punches by -0.4
			// per axis for 0.2 s.
			t.DOPunchScale(-t.localScale * 0.2f, 0.2f, 6, 0.00001f).OnComplete(()=> {
				ReactivateAnimation();
			});
		}
	}

	private Transform GetTransformToWobble()
	{
		if(wobbleObject != null)
			return wobbleObject;
		else if(wobbleParent)
			return this.gameObject.transform.parent;
		else
			return this.gameObject.transform;
	}
}

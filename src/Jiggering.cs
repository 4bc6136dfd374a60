using UnityEngine;
using DG.Tweening;
using Assets.Scripts.some.different.scripts;

public class Jiggering : OnTap_Anim 
{
	/// <summary>
	/// Punches the parent by up to 45 degrees per axis from its current rotation, and allows
	/// another tap once done.
	/// </summary>
	public override void BaseAnimCalcs() {
		float maxAngle = 45f;
		Vector3 v = new Vector3(UnityEngine.Random.Range(-maxAngle, maxAngle), UnityEngine.Random.Range(-maxAngle, maxAngle), UnityEngine.Random.Range(-maxAngle, maxAngle));
		transform.parent.DOPunchRotation(v, 0.5f, 10, 0.00004f).OnComplete(()=> {
			ReactivateAnimation();
		});
	}
}

using UnityEngine;
using DG.Tweening;
using Assets.Scripts.some.different.scripts;

public class Jiggering : OnTap_Anim 
{
	/// <summary>
	/// Punches the parent by up to 45 degrees per axis from the current Euler angles, and allows
	/// another tap once done.
	/// </summary>
	public override void BaseAnimCalcs() {
		float maxAngle = 45f;
		Vector3 r = this.transform.rotation.eulerAngles;
		Vector3 v = new Vector3(r.x+ UnityEngine.Random.Range(-maxAngle, maxAngle), r.y+ UnityEngine.Random.Range(-maxAngle, maxAngle), r.z+ UnityEngine.Random.Range(-maxAngle, maxAngle));
		transform.parent.DOPunchRotation(v, 0.5f, 10, 0.00004f).OnComplete(()=> {
			ReactivateAnimation();
		});
	}
}

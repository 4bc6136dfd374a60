/*
 * Punches the x and y scale for 1 s, first completing any running tween on the transform, and
 * plays a sound when one is available.
 */
using UnityEngine;
using Assets.Scripts.some.different.scripts;
using DG.Tweening;

public class UI_Anims : MonoBehaviour
{
	public void GrowPunch(float addSizeMult)
	{
		transform.DOComplete();
		transform.DOPunchScale(new Vector3(1, 1, 0) * addSizeMult, 1, 3, 0.001f);

		if(WK_Sounds_Scene.Instance != null)
			WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.StarPlopp);
	}
}

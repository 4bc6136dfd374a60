/*
 * Shows the alternative background and hides the blurred one on Awake; either object may be left
 * unassigned and is then skipped.
 */
using UnityEngine;

public class PayWall_BlurAlternative : MonoBehaviour 
{
	[SerializeField]
	private GameObject blurBackground = null;

	[SerializeField]
	private GameObject alternativeBackground = null;

	private void Awake()
	{
		UseBlurBackground(false);
	}

	private void UseBlurBackground(bool enable)
	{
		if (blurBackground != null)
			blurBackground.SetActive(enable);

		if (alternativeBackground != null)
			alternativeBackground.SetActive(!enable);
	}
}

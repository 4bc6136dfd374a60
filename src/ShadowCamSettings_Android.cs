/*
 * On Awake, when the object has both ShadowTextureRenderer and DrawTargetObject, sets the shadow
 * colour, mip level 0 and a blur size of 6.
 */
using UnityEngine;
using System.Runtime;
using DynamicShadowProjector;

public class ShadowCamSettings_Android : MonoBehaviour
{
	[SerializeField]
	private Color shadowColor = Color.black;

	private void Awake()
	{
		ShadowTextureRenderer sh = this.GetComponent<ShadowTextureRenderer> ();
		DrawTargetObject dt = this.GetComponent<DrawTargetObject> ();

		if (sh == null || dt == null)
			return;
		
		sh.shadowColor = shadowColor;
		sh.mipLevel = 0;
		sh.blurSize = 6f;
	}
}

/*
 * Colours a gift box's two mesh renderers from the puzzle colour palette. Start always picks a
 * random bow and box pair and applies it, overwriting any colours set on the public fields. The
 * two-argument SetColors applies given colours instead. Each renderer first gets the factory's
 * base 3D material and is then recoloured by colour key.
 */
using UnityEngine;

public class GiftBoxSetup : MonoBehaviour
{
	[SerializeField]
	MeshRenderer schleife = null;

	[SerializeField]
	MeshRenderer box = null;

	public PuzzleElementSetup.ElementColor schleifeColor;
	public PuzzleElementSetup.ElementColor boxColor;

	void Start()
	{
		SetColors ();
	}

	void SetRandomColorPair()
	{
		// The int overload of Random.Range excludes 11, so cases 0 to 10 are equally likely. Cases
		// 1 and 9 give the same toast and blue pair, which therefore comes up 2 times in 11.
		switch (Random.Range (0, 11)) 
		{
			case 0: schleifeColor = PuzzleElementSetup.ElementColor.orange; boxColor = PuzzleElementSetup.ElementColor.blue; break;
			case 1: schleifeColor = PuzzleElementSetup.ElementColor.toast; boxColor = PuzzleElementSetup.ElementColor.blue; break;
			case 2: schleifeColor = PuzzleElementSetup.ElementColor.orange; boxColor = PuzzleElementSetup.ElementColor.cyan; break;
			case 3: schleifeColor = PuzzleElementSetup.ElementColor.orange; boxColor = PuzzleElementSetup.ElementColor.brown; break;
			case 4: schleifeColor = PuzzleElementSetup.ElementColor.orange; boxColor = PuzzleElementSetup.ElementColor.violet; break;
			case 5: schleifeColor = PuzzleElementSetup.ElementColor.orange; boxColor = PuzzleElementSetup.ElementColor.red; break;
			case 6: schleifeColor = PuzzleElementSetup.ElementColor.orange; boxColor = PuzzleElementSetup.ElementColor.skin; break;
			case 7: schleifeColor = PuzzleElementSetup.ElementColor.red; boxColor = PuzzleElementSetup.ElementColor.skin; break;
			case 8: schleifeColor = PuzzleElementSetup.ElementColor.red; boxColor = PuzzleElementSetup.ElementColor.blue; break;
			case 9: schleifeColor = PuzzleElementSetup.ElementColor.toast; boxColor = PuzzleElementSetup.ElementColor.blue; break;
			case 10: schleifeColor = PuzzleElementSetup.ElementColor.toast; boxColor = PuzzleElementSetup.ElementColor.cyan; break;
		}
	}

	public void SetColors(PuzzleElementSetup.ElementColor _schleifeColor, PuzzleElementSetup.ElementColor _boxColor)
	{
		schleife.material = PuzzleElementFactory.Instance.BaseMaterial3D;
		// Reading material after the assignment yields this renderer's own material instance,
		// which is what the factory recolours.
		schleife.material = PuzzleElementFactory.Instance.SetMaterialValsByColorKey3D (schleife.material, _schleifeColor);

		box.material = PuzzleElementFactory.Instance.BaseMaterial3D;
		box.material = PuzzleElementFactory.Instance.SetMaterialValsByColorKey3D (box.material, _boxColor);
	}

	public void SetColors()
	{
		SetRandomColorPair ();

		schleife.material = PuzzleElementFactory.Instance.BaseMaterial3D;
		schleife.material = PuzzleElementFactory.Instance.SetMaterialValsByColorKey3D (schleife.material, schleifeColor);

		box.material = PuzzleElementFactory.Instance.BaseMaterial3D;
		box.material = PuzzleElementFactory.Instance.SetMaterialValsByColorKey3D (box.material, boxColor);
	}
}

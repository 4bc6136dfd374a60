/*
 * Builds puzzle pieces for a Unity scene. GetElement picks a prefab for the piece's shape from one
 * of two inspector-assigned sets: stage targets or draggable pieces. It instantiates the prefab
 * and gives it a freshly built material, a scale and, optionally, numbers. It reads
 * PuzzleSceneManager's DraggingType to decide which dragger component to attach and whether to
 * scale or number the piece. Colouring goes through GetSolidMaterial or GetTransparentMaterial,
 * which copy a base material and fill its shader properties from the materialColors list, with
 * Is2DShape deciding which grey goes on which faces. Adding a shape means adding it to both prefab
 * switches, Is2DShape and both material lookups, which currently agree with each other.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PuzzleElementFactory : WonderSingletonLazy<PuzzleElementFactory> {
	/// <summary>
	/// GetDragElement returns these drag prefabs, one per shape. A field left unassigned makes
	/// GetElement's Instantiate fail for that shape.
	/// </summary>
	[Header("Drag Element Prefabs")]

	[SerializeField]
	private GameObject squareElement;
	[SerializeField]
	private GameObject triangleElement;
	[SerializeField]
	private GameObject circleElement;
	[SerializeField]
	private GameObject starElement;

	[SerializeField]
	private GameObject ringElement;
	[SerializeField]
	private GameObject cubeElement;
	[SerializeField]
	private GameObject cylinderElement;
	[SerializeField]
	private GameObject triangle90DElement;

	[SerializeField]
	private GameObject square3x1Element;
	[SerializeField]
	private GameObject square4x1Element;
	[SerializeField]
	private GameObject quaderElement;
	[SerializeField]
	private GameObject iceCreamElement;

	[SerializeField]
	private GameObject corner5Element;
	[SerializeField]
	private GameObject bridgeElement;
	[SerializeField]
	private GameObject xShapeElement;
	[SerializeField]
	private GameObject heartElement;

	[SerializeField]
	private GameObject cloudElement;
	[SerializeField]
	private GameObject sunElement;
	[SerializeField]
	private GameObject moonElement;
	[SerializeField]
	private GameObject pyramidElement;

	[SerializeField]
	private GameObject nutElement;
	[SerializeField]
	private GameObject squareHoleElement;
	[SerializeField]
	private GameObject circleHalfElement;
	[SerializeField]
	private GameObject circleQuarterElement;

	[SerializeField]
	private GameObject coneElement;

	#region stage prefabs	
	/// <summary>
	/// These stage prefabs mirror the drag set one to one. GetStageElement returns them when
	/// GetElement is asked for a stage element; they never get a dragger component.
	/// </summary>
	[Header("Stage Element Prefabs")]

	[SerializeField]
	private GameObject squareElementStage;
	[SerializeField]
	private GameObject triangleElementStage;
	[SerializeField]
	private GameObject circleElementStage;
	[SerializeField]
	private GameObject starElementStage;

	[SerializeField]
	private GameObject ringElementStage;
	[SerializeField]
	private GameObject cubeElementStage;
	[SerializeField]
	private GameObject cylinderElementStage;
	[SerializeField]
	private GameObject triangle90DElementStage;

	[SerializeField]
	private GameObject square3x1ElementStage;
	[SerializeField]
	private GameObject square4x1ElementStage;
	[SerializeField]
	private GameObject quaderElementStage;
	[SerializeField]
	private GameObject iceCreamElementStage;

	[SerializeField]
	private GameObject corner5ElementStage;
	[SerializeField]
	private GameObject bridgeElementStage;
	[SerializeField]
	private GameObject xShapeElementStage;
	[SerializeField]
	private GameObject heartElementStage;

	[SerializeField]
	private GameObject cloudElementStage;
	[SerializeField]
	private GameObject sunElementStage;
	[SerializeField]
	private GameObject moonElementStage;
	[SerializeField]
	private GameObject pyramidElementStage;

	[SerializeField]
	private GameObject nutElementStage;
	[SerializeField]
	private GameObject squareHoleElementStage;
	[SerializeField]
	private GameObject circleHalfElementStage;
	[SerializeField]
	private GameObject circleQuarterElementStage;

	[SerializeField]
	private GameObject coneElementStage;

	#endregion

	/// <summary>
	/// baseMaterial3D is the source copied for every solid material, 2D shapes included, and
	/// rebuildMaterial3D is copied for transparent ones. Neither 2D material is copied by
	/// GetSolidMaterial or GetTransparentMaterial.
	/// </summary>
	[Header("Color Materials")]

	[SerializeField]
	private Material baseMaterial2D;
	[SerializeField]
	private Material baseMaterial3D;
	[SerializeField]
	private Material rebuildMaterial3D;
	[SerializeField]
	private Material rebuildMaterial2D;
	[SerializeField]
	private Texture stageElementTexture;
	[SerializeField]
	private Texture dragElementTexture;

	/// <summary>
	/// These properties return the assigned asset references themselves, not copies.
	/// </summary>
	public Material BaseMaterial3D {
		get {
			return this.baseMaterial3D;
		}
	}

	public Material BaseMaterial2D {
		get {
			return this.baseMaterial2D;
		}
	}

	public Material RebuildMaterial3D {
		get {
			return this.rebuildMaterial3D;
		}
	}

	public Material RebuildMaterial2D {
		get {
			return this.rebuildMaterial2D;
		}
	}
		
	public Texture StageElementTexture {
		get {
			return this.stageElementTexture;
		}
	}

	public Texture DragElementTexture {
		get {
			return this.dragElementTexture;
		}
	}

	/// <summary>
	/// SetChapterSprites picks one of these sprites by ChapterButtonsType.
	/// </summary>
	[Header("Chapter Sprites")]

	[SerializeField]
	private Sprite formsSprite;
	[SerializeField]
	private Sprite colorsSprite;
	[SerializeField]
	private Sprite numbersSprite;
	[SerializeField]
	private Sprite rebuildSprite;

	/// <summary>
	/// These scale values are private and not serialized, so GetScale uses the initial values
	/// written here. Only the two adjustments can change, through their properties.
	/// </summary>
	private float smallScale = 0.58f;
	private float casualScale = 0.98f;
	private float stageScaleAdjustment = 0.875f;
	private float dragScaleAdjustment = 1.15f;
	/// <summary>
	/// This is the _AmbientPower value for normal colours. ambientPowerDarken replaces it for
	/// colours listed in colorsToDarken.
	/// </summary>
	private float ambientPower = 0.66f;

	/// <summary>
	/// GetTwoColorsByColorKey reads this list by position, white at 0 through black at 11. The list
	/// needs at least twelve entries before black is requested, and its order must match that
	/// switch.
	/// </summary>
	[HideInInspector]
	public List<TwoColors> materialColors = new List<TwoColors>();

	/// <summary>
	/// Colours in this array get the darken greys and ambientPowerDarken in both
	/// SetMaterialValsByColorKey methods. It starts empty and is not serialized, so by default
	/// every colour uses the normal set.
	/// </summary>
	private PuzzleElementSetup.ElementColor[] colorsToDarken = new PuzzleElementSetup.ElementColor[0];

	/// <summary>
	/// These greys are written onto the shader's face colours. The 3D path puts darkGrey on front
	/// and back and lightGrey on the sides; the 2D path swaps them.
	/// </summary>
	[SerializeField]
	private Color lightGrey;
	[SerializeField]
	private Color darkGrey;
	[SerializeField]
	private Color lightGreyDarken;
	[SerializeField]
	private Color darkGreyDarken;
	[SerializeField]
	private float ambientPowerDarken;

	/// <summary>
	/// SetMaterialOffsets fills this dictionary and GetMaterialOffsetByColorKey reads it. A colour
	/// with no entry yields a zero offset.
	/// </summary>
	[Header("Colors")]
	private Dictionary<PuzzleElementSetup.ElementColor, Vector2> materialOffsets = new Dictionary<PuzzleElementSetup.ElementColor, Vector2>();

	#region number params

	[Header("Number Sprites")]

	[SerializeField]
	private Sprite singleDotSprite;

	#endregion

	/// <summary>
	/// These are vertical texture offsets. SetMaterialOffsets picks an entry per colour by index,
	/// and a random colour draws from indices 0 to 10.
	/// </summary>
	private float[] yOffsets = { 0.84f, 0.71f, 0.48f, 0.55f, 0.78f, 0.34f, 0.92f, 0.4f, 0.66f, 0.96f, 0.57f, 1.00f, 1.28f, 0.39f };

	/// <summary>
	/// A new value only affects later GetScale calls; pieces already scaled keep their size.
	/// </summary>
	public float StageScaleAdjustment {
		get {
			return this.stageScaleAdjustment;
		}

		set {
			stageScaleAdjustment = value;
		}
	}

	public float DragScaleAdjustment {
		get {
			return this.dragScaleAdjustment;
		}

		set {
			dragScaleAdjustment = value;
		}
	}

	public Sprite SingleDotSprite {
		get {
			return this.singleDotSprite;
		}
	}

	[SerializeField]
	private GameObject confettiTrail;

	public GameObject ConfettiTrail {
		get {
			return this.confettiTrail;
		}
	}

	/// <summary>
	/// Gets the element.
	/// </summary>
	/// <returns>The element.</returns>
	/// <param name="setup">Setup.</param>
	/// <param name="stageElement">If set to <c>true</c> stage element.</param>
	public GameObject GetElement(PuzzleElementSetup setup, bool stageElement) {
		GameObject go = null;

		#region setup model

		// A stage element comes from GetStageElement with no dragger added. A drag element gets
		// the dragger type matching the current dragging mode.
		if (stageElement) {
			go = UnityEngine.Object.Instantiate(this.GetStageElement(setup.shape));
		} else {

			// Each check re-reads DraggingType. For a given mode one branch runs: it instantiates
			// the drag prefab and attaches that mode's dragger.
			if (PuzzleSceneManager.Instance.DraggingType == PuzzleSceneManager.DraggingMode.stack) {
				go = UnityEngine.Object.Instantiate(this.GetDragElement(setup.shape));
				go.AddComponent<PuzzleElementDraggerStack>();
			}

			if (PuzzleSceneManager.Instance.DraggingType == PuzzleSceneManager.DraggingMode.menu) {
				go = UnityEngine.Object.Instantiate(this.GetDragElement(setup.shape));
				go.AddComponent<PuzzleElementDraggerMenu>();
			}

			if (PuzzleSceneManager.Instance.DraggingType == PuzzleSceneManager.DraggingMode.rebuild) {
				go = UnityEngine.Object.Instantiate(this.GetDragElement(setup.shape));
				go.AddComponent<PuzzleElementDraggerRebuild>();
			}
		}

		#endregion

		// color element
		go.GetComponentInChildren<MeshRenderer>().material = this.GetSolidMaterial(setup);
		// In rebuild mode the prefab's own scale is kept. Otherwise GetScale sets it; for example,
		// a small drag piece becomes 0.58 × 1.15 = 0.667 on each axis.
		if (PuzzleSceneManager.Instance.DraggingType != PuzzleSceneManager.DraggingMode.rebuild) {
			go.transform.localScale = this.GetScale(setup, stageElement);
		}

		// give element a number
		if (setup.number > 0 && PuzzleSceneManager.Instance.DraggingType != PuzzleSceneManager.DraggingMode.menu) {
			// This requires an ElementNumbers component on the instance. It runs only when the
			// number is above 0 and the mode is not menu.
			this.SetupNumbers(go, setup);
		}

		// The setup is attached after material, scale and numbers are set from it.
		// SetSolidMaterial and SetRebuildMaterial later read it back from PuzzleElement.
		go.GetComponent<PuzzleElement>().ElementSetup = setup;

		return go;
	}

	/// <summary>
	/// Recolours an existing piece and replaces its stored setup, leaving its scale, numbers and
	/// dragger as they were. The piece needs a MeshRenderer in its children and a PuzzleElement
	/// component.
	/// </summary>
	public void SetElement(GameObject element, PuzzleElementSetup setup) {
		bool draggable = true;
		if (!element.GetComponent<PuzzleElementDragger>()) {
			draggable = false;
		}

		// color element
		element.GetComponentInChildren<MeshRenderer>().material = this.GetSolidMaterial(setup);

		element.GetComponent<PuzzleElement>().ElementSetup = setup;
	}

	/// <summary>
	/// Works like the two-argument overload but also rescales the piece, always with the stage
	/// factor. For example, a non-small piece becomes 0.98 × 0.875 = 0.8575 on each axis.
	/// </summary>
	public void SetElement(GameObject element, PuzzleElementSetup setup, bool val) {
		bool draggable = true;
		if (!element.GetComponent<PuzzleElementDragger>()) {
			draggable = false;
		}

		// color element
		element.GetComponentInChildren<MeshRenderer>().material = this.GetSolidMaterial(setup);

		element.transform.localScale = this.GetScale(setup, true);

		element.GetComponent<PuzzleElement>().ElementSetup = setup;
	}

	/// <summary>
	/// Gets the element.
	/// </summary>
	/// <returns>The element.</returns>
	// choose element, based on shape
	private GameObject GetStageElement(PuzzleElementSetup.ElementShape shape) {
		// Maps each shape to its stage prefab. A shape with no case logs an error and returns
		// null, so GetElement's Instantiate then fails.
		switch (shape) {
		case PuzzleElementSetup.ElementShape.square:
			return squareElementStage;
		case PuzzleElementSetup.ElementShape.triangle:
			return triangleElementStage;
		case PuzzleElementSetup.ElementShape.circle:
			return circleElementStage;
		case PuzzleElementSetup.ElementShape.star:
			return starElementStage;

		case PuzzleElementSetup.ElementShape.ring:
			return ringElementStage;
		case PuzzleElementSetup.ElementShape.cube:
			return cubeElementStage;
		case PuzzleElementSetup.ElementShape.cylinder:
			return cylinderElementStage;
		case PuzzleElementSetup.ElementShape.triangle90D:
			return triangle90DElementStage;

		case PuzzleElementSetup.ElementShape.square4x1:
			return square4x1ElementStage;
		case PuzzleElementSetup.ElementShape.square3x1:
			return square3x1ElementStage;
		case PuzzleElementSetup.ElementShape.quader:
			return quaderElementStage;
		case PuzzleElementSetup.ElementShape.iceCream:
			return iceCreamElementStage;

		case PuzzleElementSetup.ElementShape.corner5:
			return corner5ElementStage;
		case PuzzleElementSetup.ElementShape.bridge:
			return bridgeElementStage;
		case PuzzleElementSetup.ElementShape.xShape:
			return xShapeElementStage;
		case PuzzleElementSetup.ElementShape.heart:
			return heartElementStage;

		case PuzzleElementSetup.ElementShape.cloud:
			return cloudElementStage;
		case PuzzleElementSetup.ElementShape.sun:
			return sunElementStage;
		case PuzzleElementSetup.ElementShape.moon:
			return moonElementStage;
		case PuzzleElementSetup.ElementShape.pyramide:
			return pyramidElementStage;

		case PuzzleElementSetup.ElementShape.nut:
			return nutElementStage;
		case PuzzleElementSetup.ElementShape.squareHole:
			return squareHoleElementStage;
		case PuzzleElementSetup.ElementShape.circleHalf:
			return circleHalfElementStage;
		case PuzzleElementSetup.ElementShape.circleQuarter:
			return circleQuarterElementStage;
		
		case PuzzleElementSetup.ElementShape.cone:
			return coneElementStage;

		// Random.Range with int arguments excludes the upper bound, so the draw runs from 1 to
		// values.Length − 2; if values.Length were 30, it would pick 1 to 28. The result is cast
		// to a shape and resolved by recursion.
		case PuzzleElementSetup.ElementShape.random:
			Array values = System.Enum.GetValues(typeof(PuzzleElementSetup.ElementShape));
			return GetStageElement((PuzzleElementSetup.ElementShape)UnityEngine.Random.Range(1, values.Length - 1));
		default:
			Debug.LogError("Couldn't find shape. Did you forgot to update the puzzle element factory after adding new shapes ?");
			return null;
		}
	}

	/// <summary>
	/// This is the drag counterpart of GetStageElement, with the same cases and the same random and
	/// default handling. A new shape needs a case in both.
	/// </summary>
	private GameObject GetDragElement(PuzzleElementSetup.ElementShape shape) {
		switch (shape) {
		case PuzzleElementSetup.ElementShape.square:
			return squareElement;
		case PuzzleElementSetup.ElementShape.triangle:
			return triangleElement;
		case PuzzleElementSetup.ElementShape.circle:
			return circleElement;
		case PuzzleElementSetup.ElementShape.star:
			return starElement;

		case PuzzleElementSetup.ElementShape.ring:
			return ringElement;
		case PuzzleElementSetup.ElementShape.cube:
			return cubeElement;
		case PuzzleElementSetup.ElementShape.cylinder:
			return cylinderElement;
		case PuzzleElementSetup.ElementShape.triangle90D:
			return triangle90DElement;

		case PuzzleElementSetup.ElementShape.square4x1:
			return square4x1Element;
		case PuzzleElementSetup.ElementShape.square3x1:
			return square3x1Element;
		case PuzzleElementSetup.ElementShape.quader:
			return quaderElement;
		case PuzzleElementSetup.ElementShape.iceCream:
			return iceCreamElement;

		case PuzzleElementSetup.ElementShape.corner5:
			return corner5Element;
		case PuzzleElementSetup.ElementShape.bridge:
			return bridgeElement;
		case PuzzleElementSetup.ElementShape.xShape:
			return xShapeElement;
		case PuzzleElementSetup.ElementShape.heart:
			return heartElement;

		case PuzzleElementSetup.ElementShape.cloud:
			return cloudElement;
		case PuzzleElementSetup.ElementShape.sun:
			return sunElement;
		case PuzzleElementSetup.ElementShape.moon:
			return moonElement;
		case PuzzleElementSetup.ElementShape.pyramide:
			return pyramidElement;

		case PuzzleElementSetup.ElementShape.nut:
			return nutElement;
		case PuzzleElementSetup.ElementShape.squareHole:
			return squareHoleElement;
		case PuzzleElementSetup.ElementShape.circleHalf:
			return circleHalfElement;
		case PuzzleElementSetup.ElementShape.circleQuarter:
			return circleQuarterElement;

		case PuzzleElementSetup.ElementShape.cone:
			return coneElement;

		case PuzzleElementSetup.ElementShape.random:
			Array values = System.Enum.GetValues(typeof(PuzzleElementSetup.ElementShape));
			return GetDragElement((PuzzleElementSetup.ElementShape)UnityEngine.Random.Range(1, values.Length - 1));
		default:
			Debug.LogError("Couldn't find shape. Did you forgot to update the puzzle element factory after adding new shapes ?");
			return null;
		}
	}

	/// <summary>
	/// Gets a new solid material for the setup.
	/// </summary>
	/// <returns>The material.</returns>
	/// <param name="setup">Setup.</param>
	private Material GetSolidMaterial(PuzzleElementSetup setup) {
		// Every solid material starts as a new copy of baseMaterial3D, so each call allocates a
		// material that one renderer owns. Is2DShape only chooses the grey layout. A setup whose
		// shape is random counts as 3D here, because Is2DShape returns false for it.
		Material mat = new Material(BaseMaterial3D);

		if (Is2DShape(setup.shape)) {
			SetMaterialValsByColorKey2D(mat, setup.color);
			return mat;
		} else {
			SetMaterialValsByColorKey3D(mat, setup.color);
			return mat;
		}
	}

	/// <summary>
	/// With no PuzzleElement on the object, this falls back to a new setup coloured white. That
	/// setup's shape is whatever PuzzleElementSetup gives by default, and the shape decides the 2D
	/// or 3D grey layout.
	/// </summary>
	public void SetSolidMaterial(GameObject obj) {
		if (obj.GetComponent<PuzzleElement>()) {
			obj.GetComponentInChildren<MeshRenderer>().material = this.GetSolidMaterial(obj.GetComponent<PuzzleElement>().ElementSetup);
		} else {
			PuzzleElementSetup newSetup = new PuzzleElementSetup();
			newSetup.color = PuzzleElementSetup.ElementColor.white;
			obj.GetComponentInChildren<MeshRenderer>().material = this.GetSolidMaterial(newSetup);
		}
	}

	/// <summary>
	/// The colour is written into the stored setup first, so the material built from it matches
	/// what later calls read back.
	/// </summary>
	public void SetSolidMaterial(GameObject obj, PuzzleElementSetup.ElementColor color) {
		obj.GetComponent<PuzzleElement>().ElementSetup.color = color;
		
		obj.GetComponentInChildren<MeshRenderer>().material = this.GetSolidMaterial(obj.GetComponent<PuzzleElement>().ElementSetup);
	}

	/// <summary>
	/// Stores the colour in the element's setup, then builds a solid material copy from the updated
	/// setup through GetSolidMaterial.
	/// </summary>
	public void SetRebuildMaterial(GameObject obj, PuzzleElementSetup.ElementColor color) {
		obj.GetComponent<PuzzleElement>().ElementSetup.color = color;
		
		obj.GetComponentInChildren<MeshRenderer>().material = this.GetSolidMaterial(obj.GetComponent<PuzzleElement>().ElementSetup);
	}

	/// <summary>
	/// Each element gets its own copy of the rebuild material.
	/// </summary>
	public void SetRebuildMaterial(GameObject obj) {
		// The material is built from the element's stored setup, so a PuzzleElement must be
		// present. The copy gets the same colour properties a solid material would.
		obj.GetComponentInChildren<MeshRenderer>().material = GetTransparentMaterial(obj.GetComponent<PuzzleElement>().ElementSetup);
	}

	private Material GetTransparentMaterial(PuzzleElementSetup setup) {
		// A copy of the rebuildMaterial3D asset, so one element's colour never reaches another.
		Material mat = new Material(RebuildMaterial3D);

		// The 2D/3D split mirrors GetSolidMaterial, so only the grey layout depends on the shape.
		if (Is2DShape(setup.shape)) {
			
			SetMaterialValsByColorKey2D(mat, setup.color);
			return mat;
		} else {
			
			SetMaterialValsByColorKey3D(mat, setup.color);
			return mat;
		}
	}

	/// <summary>
	/// Fills the shader's face and lighting properties for a 3D piece: darkColor on front and back,
	/// lightColor on left and right, the colour's bright tone on the light tint and lightmap, and
	/// its dark tone on ambient. It changes and returns the material passed in.
	/// </summary>
	public Material SetMaterialValsByColorKey3D(Material mat, PuzzleElementSetup.ElementColor color) {

		Color lightColor = lightGrey;
		Color darkColor = darkGrey;
		float ambientPow = ambientPower;

		// Contains is a LINQ linear search over the array, so with it empty every colour keeps the
		// normal greys.
		if (colorsToDarken.Contains(color)) {
			Debug.Log("Darkening 3D");
			lightColor = lightGreyDarken;
			darkColor = darkGreyDarken;
			ambientPow = ambientPowerDarken;
		}

		// GetTwoColorsByColorKey is called once per field; both calls read the same list entry.
		Color bright = GetTwoColorsByColorKey(color).bright;
		Color dark = GetTwoColorsByColorKey(color).dark;

		mat.SetColor("_FrontTopColor", darkColor);
		mat.SetColor("_FrontBottomColor", darkColor);
		mat.SetColor("_BackTopColor", darkColor);
		mat.SetColor("_BackBottomColor", darkColor);

		mat.SetColor("_LeftTopColor", lightColor);
		mat.SetColor("_LeftBottomColor", lightColor);
		mat.SetColor("_RightTopColor", lightColor);
		mat.SetColor("_RightBottomColor", lightColor);

		mat.SetColor("_LightTint", bright);
		mat.SetColor("_LightmapColor", bright);
		mat.SetColor("_AmbientColor", dark);
		mat.SetFloat("_AmbientPower", ambientPow);
		// The rotation is reset to 0 on every call, whatever the material held before.
		mat.SetFloat("_Rotation", 0);

		return mat;
	}

	/// <summary>
	/// This sets the same properties as the 3D variant with the greys swapped: lightColor on front
	/// and back, darkColor on left and right. A 2D and a 3D piece of one colour therefore share
	/// tint and ambient values and differ only in face shading.
	/// </summary>
	public Material SetMaterialValsByColorKey2D(Material mat, PuzzleElementSetup.ElementColor color) {

		Color lightColor = lightGrey;
		Color darkColor = darkGrey;
		float ambientPow = ambientPower;

		if (colorsToDarken.Contains(color)) {
			Debug.Log("Darkening 2D");
			lightColor = lightGreyDarken;
			darkColor = darkGreyDarken;
			ambientPow = ambientPowerDarken;
		}

		Color bright = GetTwoColorsByColorKey(color).bright;
		Color dark = GetTwoColorsByColorKey(color).dark;

		mat.SetColor("_FrontTopColor", lightColor);
		mat.SetColor("_FrontBottomColor", lightColor);
		mat.SetColor("_BackTopColor", lightColor);
		mat.SetColor("_BackBottomColor", lightColor);

		mat.SetColor("_LeftTopColor", darkColor);
		mat.SetColor("_LeftBottomColor", darkColor);
		mat.SetColor("_RightTopColor", darkColor);
		mat.SetColor("_RightBottomColor", darkColor);

		mat.SetColor("_LightTint", bright);
		mat.SetColor("_LightmapColor", bright);
		mat.SetColor("_AmbientColor", dark);
		mat.SetFloat("_AmbientPower", ambientPow);
		mat.SetFloat("_Rotation", 0);

		return mat;
	}

	/// <summary>
	/// Gets the scale.
	/// </summary>
	/// <returns>The scale.</returns>
	/// <param name="setup">Setup.</param>
	public Vector3 GetScale(PuzzleElementSetup setup, bool stageElement) {
		// Only the small size uses smallScale; every other size uses casualScale. For example,
		// small on stage is 0.58 × 0.875 = 0.5075, and non-small when dragged is 0.98 × 1.15 =
		// 1.127.
		if (setup.size == PuzzleElementSetup.ElementSize.small) {
			float scale = this.smallScale * (stageElement ? this.stageScaleAdjustment : this.dragScaleAdjustment);
			return new Vector3(scale, scale, scale);
		} else {
			float scale = this.casualScale * (stageElement ? this.stageScaleAdjustment : this.dragScaleAdjustment);
			return new Vector3(scale, scale, scale);
		}
	}

	private void SetupNumbers(GameObject obj, PuzzleElementSetup setup) {
		// Delegates to the ElementNumbers component on the instance, which the prefab must carry.
		obj.GetComponent<ElementNumbers>().SetupNumbers(setup);
	}

	#region colors and their materials

	/// <summary>
	/// Adds one entry per listed colour. Dictionary.Add throws on a duplicate key, so a second call
	/// on the same dictionary fails. Colours not listed here, random included, get no entry.
	/// </summary>
	private void SetMaterialOffsets() {
		materialOffsets.Add(PuzzleElementSetup.ElementColor.blue, new Vector2(0.0f, yOffsets[0]));
		materialOffsets.Add(PuzzleElementSetup.ElementColor.cyan, new Vector2(0.0f, yOffsets[1]));
		materialOffsets.Add(PuzzleElementSetup.ElementColor.green, new Vector2(0.0f, yOffsets[3]));

		materialOffsets.Add(PuzzleElementSetup.ElementColor.brown, new Vector2(0.0f, yOffsets[5]));
		materialOffsets.Add(PuzzleElementSetup.ElementColor.orange, new Vector2(0.0f, yOffsets[6]));
		materialOffsets.Add(PuzzleElementSetup.ElementColor.violet, new Vector2(0.0f, yOffsets[8]));
		materialOffsets.Add(PuzzleElementSetup.ElementColor.red, new Vector2(0.0f, yOffsets[9]));
		materialOffsets.Add(PuzzleElementSetup.ElementColor.toast, new Vector2(0.0f, yOffsets[10]));

		materialOffsets.Add(PuzzleElementSetup.ElementColor.skin, new Vector2(0.0f, yOffsets[13]));
		materialOffsets.Add(PuzzleElementSetup.ElementColor.white, new Vector2(0.0f, yOffsets[11]));
		materialOffsets.Add(PuzzleElementSetup.ElementColor.black, new Vector2(0.0f, yOffsets[12]));
	}

	public Vector2 GetMaterialOffsetByColorKey(PuzzleElementSetup.ElementColor color) {
		// A random colour picks an index from 0 to 10, because int Range excludes 11. For example,
		// a draw of 3 gives (0, 0.55).
		if (color == PuzzleElementSetup.ElementColor.random) {
			return new Vector2(0.0f, yOffsets[UnityEngine.Random.Range(0, 11)]);
		}

		Vector2 offset;
		// TryGetValue leaves offset at its default (0, 0) when the colour has no entry, so an
		// unmapped colour gives a zero offset without an error.
		materialOffsets.TryGetValue(color, out offset);

		return offset;
	}

	/// <summary>
	/// This table agrees with Is2DShape and the rebuild lookup. Bridge, cube, cylinder, quader,
	/// pyramide and cone get the 3D material, every other listed shape the 2D one, and unlisted
	/// shapes fall to the 3D default.
	/// </summary>
	public Material GetMaterialtypeByFormID(PuzzleElementSetup.ElementShape shape) {
		switch (shape) {
		case PuzzleElementSetup.ElementShape.bridge:
			return this.baseMaterial3D;
		case PuzzleElementSetup.ElementShape.circle:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.corner5:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.cube:
			return this.baseMaterial3D;
		case PuzzleElementSetup.ElementShape.cylinder:
			return this.baseMaterial3D;
		case PuzzleElementSetup.ElementShape.iceCream:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.quader:
			return this.baseMaterial3D;
		case PuzzleElementSetup.ElementShape.ring:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.square:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.square3x1:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.square4x1:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.star:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.triangle:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.triangle90D:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.cloud:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.heart:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.moon:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.pyramide:
			return this.baseMaterial3D;
		case PuzzleElementSetup.ElementShape.sun:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.xShape:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.nut:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.squareHole:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.circleHalf:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.circleQuarter:
			return this.baseMaterial2D;
		case PuzzleElementSetup.ElementShape.cone:
			return this.baseMaterial3D;

		default:
			return this.baseMaterial3D;
		}
	}

	/// <summary>
	/// Returns true for exactly the shapes that get baseMaterial2D above, and false for the 3D
	/// shapes and any unlisted value such as random.
	/// </summary>
	public bool Is2DShape(PuzzleElementSetup.ElementShape shape) {
		switch (shape) {
		case PuzzleElementSetup.ElementShape.bridge:
			return false;
		case PuzzleElementSetup.ElementShape.circle:
			return true;
		case PuzzleElementSetup.ElementShape.corner5:
			return true;
		case PuzzleElementSetup.ElementShape.cube:
			return false;
		case PuzzleElementSetup.ElementShape.cylinder:
			return false;
		case PuzzleElementSetup.ElementShape.iceCream:
			return true;
		case PuzzleElementSetup.ElementShape.quader:
			return false;
		case PuzzleElementSetup.ElementShape.ring:
			return true;
		case PuzzleElementSetup.ElementShape.square:
			return true;
		case PuzzleElementSetup.ElementShape.square3x1:
			return true;
		case PuzzleElementSetup.ElementShape.square4x1:
			return true;
		case PuzzleElementSetup.ElementShape.star:
			return true;
		case PuzzleElementSetup.ElementShape.triangle:
			return true;
		case PuzzleElementSetup.ElementShape.triangle90D:
			return true;
		case PuzzleElementSetup.ElementShape.cloud:
			return true;
		case PuzzleElementSetup.ElementShape.heart:
			return true;
		case PuzzleElementSetup.ElementShape.moon:
			return true;
		case PuzzleElementSetup.ElementShape.pyramide:
			return false;
		case PuzzleElementSetup.ElementShape.sun:
			return true;
		case PuzzleElementSetup.ElementShape.xShape:
			return true;
		case PuzzleElementSetup.ElementShape.nut:
			return true;
		case PuzzleElementSetup.ElementShape.squareHole:
			return true;
		case PuzzleElementSetup.ElementShape.circleHalf:
			return true;
		case PuzzleElementSetup.ElementShape.circleQuarter:
			return true;
		case PuzzleElementSetup.ElementShape.cone:
			return false;
		default:
			return false;
		}
	}

	/// <summary>
	/// Uses the same 2D/3D split as the other two tables, but returns the rebuild asset references
	/// rather than copies of them.
	/// </summary>
	public Material GetRebuildMaterialtypeByFormID(PuzzleElementSetup.ElementShape shape) {
		switch (shape) {
		case PuzzleElementSetup.ElementShape.bridge:
			return this.rebuildMaterial3D;
		case PuzzleElementSetup.ElementShape.circle:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.corner5:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.cube:
			return this.rebuildMaterial3D;
		case PuzzleElementSetup.ElementShape.cylinder:
			return this.rebuildMaterial3D;
		case PuzzleElementSetup.ElementShape.iceCream:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.quader:
			return this.rebuildMaterial3D;
		case PuzzleElementSetup.ElementShape.ring:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.square:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.square3x1:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.square4x1:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.star:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.triangle:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.triangle90D:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.cloud:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.heart:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.moon:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.pyramide:
			return this.rebuildMaterial3D;
		case PuzzleElementSetup.ElementShape.sun:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.xShape:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.nut:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.squareHole:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.circleHalf:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.circleQuarter:
			return this.rebuildMaterial2D;
		case PuzzleElementSetup.ElementShape.cone:
			return this.rebuildMaterial3D;

		default:
			return this.rebuildMaterial3D;
		}
	}

	#endregion

	#region special numbers
	private Material SetupRebuildMaterial2D(PuzzleElementSetup setup) {
		Material mat = this.rebuildMaterial2D;
		mat.mainTextureOffset = this.GetMaterialOffsetByColorKey(setup.color);
		return mat;
	}

	/// <summary>
	/// Sets the special numbers.
	/// </summary>
	/// <param name="element">Element.</param>
	/// <param name="setup">Setup.</param>
	public void SetSpecialNumbers(GameObject element, PuzzleElementSetup setup) {
		
	}

	#endregion

	#region new colors

	/// <summary>
	/// Serializable lets Unity store entries of the public materialColors list. bright feeds
	/// _LightTint and _LightmapColor; dark feeds _AmbientColor.
	/// </summary>
	[Serializable]
	public struct TwoColors
	{
		public Color bright;
		public Color dark;
	}

	public TwoColors GetTwoColorsByColorKey(PuzzleElementSetup.ElementColor color)
	{
		// This switch fixes the list index for each colour. Black reads entry 11, while random or
		// any colour without a case gets white's entry 0.
		switch (color) {
		case PuzzleElementSetup.ElementColor.white:
			return materialColors[0];
		case PuzzleElementSetup.ElementColor.blue:
			return materialColors[1];
		case PuzzleElementSetup.ElementColor.cyan:
			return materialColors[2];
		case PuzzleElementSetup.ElementColor.green:
			return materialColors[3];
		case PuzzleElementSetup.ElementColor.brown:
			return materialColors[4];
		case PuzzleElementSetup.ElementColor.orange:
			return materialColors[5];
		case PuzzleElementSetup.ElementColor.violet:
			return materialColors[6];
		case PuzzleElementSetup.ElementColor.red:
			return materialColors[7];
		case PuzzleElementSetup.ElementColor.toast:
			return materialColors[8];
		case PuzzleElementSetup.ElementColor.skin:
			return materialColors[9];
		case PuzzleElementSetup.ElementColor.black:
			return materialColors[11];
        default:
            return materialColors[0];
        }
	}

    #endregion

    /// <summary>
    /// Gives every menu sprite from ElementNumbers.GetMenuSprites the chapter's sprite, a uniform
    /// scale of spriteScale, a white tint and a new local y on its parent. A type without a case
    /// leaves sprite null, which empties those renderers.
    /// </summary>
    public void SetChapterSprites(GameObject dragObject, ChapterButtonsType type, float spriteScale, float spriteParentNewYPos)
	{
		Sprite sprite = null;

		switch (type) {

		case ChapterButtonsType.forms:
			sprite = this.formsSprite;
			break;

		case ChapterButtonsType.colors:
			sprite = this.colorsSprite;
			break;

		case ChapterButtonsType.numbers:
			sprite = this.numbersSprite;
			break;

		case ChapterButtonsType.rebuild:
			sprite = this.rebuildSprite;
			break;
		}

		GameObject[] sprites = dragObject.GetComponent<ElementNumbers>().GetMenuSprites();

		foreach (var currentSprite in sprites)
		{
			currentSprite.GetComponent<SpriteRenderer>().sprite = sprite;
			currentSprite.transform.localScale = new Vector3(spriteScale, spriteScale, spriteScale);
			currentSprite.GetComponent<SpriteRenderer>().color = Color.white;
			// Only the parent's y changes; x and z are copied from its current local position. A
			// parent shared by several sprites simply gets the same y again.
			currentSprite.transform.parent.localPosition = new Vector3(currentSprite.transform.parent.localPosition.x, spriteParentNewYPos, currentSprite.transform.parent.localPosition.z);
		}
	}
}

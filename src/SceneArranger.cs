/*
 * Picks one of four preset layouts from the screen's aspect ratio and applies it to the puzzle
 * scene. Init measures the longer side over the shorter one and chooses an Aspects value.
 * CacheCurrentData copies that preset's serialized values into the working fields. SetData pushes
 * them onto the drag drawer, both cameras, the back button and the element factory's scale
 * adjustments. Because SetData reads PuzzleSceneManager.Instance and
 * PuzzleElementFactory.Instance, Init must run once those exist.
 */
using UnityEngine;

public class SceneArranger : MonoBehaviour {

	/// <summary>
	/// Serialized so it shows in the inspector, but Init overwrites it from the screen size.
	/// </summary>
	[SerializeField] private Aspects aspect;

	/// <summary>
	/// CacheCurrentData maps ipX fields to _189, hd to _169, hdh to _1610 and t to _43.
	/// </summary>
	private enum Aspects
	{
		_189 = 0,
		_1610 = 1,
		_169 = 2,
		_43 = 3,
	}

	[Header("iPhoneX - 18:9")]

	[SerializeField] float ipX_leftPos;
	[SerializeField] float ipX_rightPos;
	[SerializeField] float ipX_yPos;
	[SerializeField] Transform ipX_perspCamTrans;
	[SerializeField] Transform ipX_orthoCamTrans;
	[SerializeField] Transform ipX_templateParentPos;
	[SerializeField] float ipX_perspCamFOV;
	[SerializeField] float ipX_orthoCamSize;
	[SerializeField] float ipX_stageElementsAdjust;
	[SerializeField] float ipX_dragElementsAdjust;
	[SerializeField] float ipX_UI_backButtonPosX;

	[Header("16:9")]

	[SerializeField] float hd_leftPos;
	[SerializeField] float hd_rightPos;
	[SerializeField] float hd_yPos;
	[SerializeField] Transform hd_perspCamTrans;
	[SerializeField] Transform hd_orthoCamTrans;
	[SerializeField] Transform hd_templateParentPos;
	[SerializeField] float hd_perspCamFOV;
	[SerializeField] float hd_orthoCamSize;
	[SerializeField] float hd_stageElementsAdjust;
	[SerializeField] float hd_dragElementsAdjust;
	[SerializeField] float hd_UI_backButtonPosX;

	[Header("16:10")]

	[SerializeField] float hdh_leftPos;
	[SerializeField] float hdh_rightPos;
	[SerializeField] float hdh_yPos;
	[SerializeField] Transform hdh_perspCamTrans;
	[SerializeField] Transform hdh_orthoCamTrans;
	[SerializeField] Transform hdh_templateParentPos;
	[SerializeField] float hdh_perspCamFOV;
	[SerializeField] float hdh_orthoCamSize;
	[SerializeField] float hdh_stageElementsAdjust;
	[SerializeField] float hdh_dragElementsAdjust;
	[SerializeField] float hdh_UI_backButtonPosX;

	[Header("4:3")]

	[SerializeField] float t_leftPos;
	[SerializeField] float t_rightPos;
	[SerializeField] float t_yPos;
	[SerializeField] Transform t_perspCamTrans;
	[SerializeField] Transform t_orthoCamTrans;
	[SerializeField] Transform t_templateParentPos;
	[SerializeField] float t_perspCamFOV;
	[SerializeField] float t_orthoCamSize;
	[SerializeField] float t_stageElementsAdjust;
	[SerializeField] float t_dragElementsAdjust;
	[SerializeField] float t_UI_backButtonPosX;


	/// <summary>
	/// Working copies filled by CacheCurrentData; SetData reads only these.
	/// </summary>
	private float leftPos;
	private float rightPos;
	private float yPos;
	private Transform perspCamTrans;
	private Transform orthoCamTrans;
	private float perspCamFOV;
	private float orthoCamSize;
	private float stageElementsAdjust;
	private float dragElementsAdjust;
	private float UI_backButtonPosX;

	public void Init()
	{
        transform.position = new Vector3(0f, 2.785f, 0f);

		// The game's screen or window size, not the desktop's resolution.
		Resolution currentResolution = new Resolution { width = Screen.width, height = Screen.height };
		// Dividing the larger side by the smaller gives the same value in portrait and landscape.
		// For example, 1920x1080 gives 1.78 (_169), 2436x1125 gives 2.17 (_189), 1280x800 gives
		// 1.6 (_1610) and 2048x1536 gives 1.33 (_43).
		float aspectValue = (float) Mathf.Max(currentResolution.width, currentResolution.height) / (float) Mathf.Min(currentResolution.width, currentResolution.height);

		if(aspectValue >= 1.8f)
		{
			aspect = Aspects._189;
		} else if (aspectValue > 1.7f && aspectValue < 1.8)
		{
			aspect = Aspects._169;
		}
		else if (aspectValue >= 1.5f && aspectValue < 1.7)
		{
			aspect = Aspects._1610;
		}
		else
		{
			aspect = Aspects._43;
		}

		 
		Debug.Log("Current Screen Resolution: " + currentResolution.width + "px * " + currentResolution.height + "px");
		Debug.Log(aspectValue);
		Debug.Log("Selecting: " + aspect);

		// The order matters: before caching, the working transforms are null and SetData would
		// throw when it reaches the cameras.
		CacheCurrentData();
		SetData();
	}

	private void CacheCurrentData()
	{
        switch (aspect) {
        
        case Aspects._189:
        	leftPos = ipX_leftPos;
        	rightPos = ipX_rightPos;
        	yPos = ipX_yPos;
        	perspCamTrans = ipX_perspCamTrans;
        	orthoCamTrans = ipX_orthoCamTrans;
        	perspCamFOV = ipX_perspCamFOV;
        	orthoCamSize = ipX_orthoCamSize;
        	stageElementsAdjust = ipX_stageElementsAdjust;
        	dragElementsAdjust = ipX_dragElementsAdjust;
        	UI_backButtonPosX = ipX_UI_backButtonPosX;
			break;

        case Aspects._1610:
        	leftPos = hdh_leftPos;
        	rightPos = hdh_rightPos;
        	yPos = hdh_yPos;
        	perspCamTrans = hdh_perspCamTrans;
        	orthoCamTrans = hdh_orthoCamTrans;
        	perspCamFOV = hdh_perspCamFOV;
        	orthoCamSize = hdh_orthoCamSize;
        	stageElementsAdjust = hdh_stageElementsAdjust;
        	dragElementsAdjust = hdh_dragElementsAdjust;
        	UI_backButtonPosX = hdh_UI_backButtonPosX;
			break;

        case Aspects._169:
        	leftPos = hd_leftPos;
        	rightPos = hd_rightPos;
        	yPos = hd_yPos;
        	perspCamTrans = hd_perspCamTrans;
        	orthoCamTrans = hd_orthoCamTrans;
        	perspCamFOV = hd_perspCamFOV;
        	orthoCamSize = hd_orthoCamSize;
        	stageElementsAdjust = hd_stageElementsAdjust;
        	dragElementsAdjust = hd_dragElementsAdjust;
        	UI_backButtonPosX = hd_UI_backButtonPosX;
			break;
        case Aspects._43:
            leftPos = t_leftPos;
        	rightPos = t_rightPos;
        	yPos = t_yPos;
        	perspCamTrans = t_perspCamTrans;
        	orthoCamTrans = t_orthoCamTrans;
        	perspCamFOV = t_perspCamFOV;
        	orthoCamSize = t_orthoCamSize;
        	stageElementsAdjust = t_stageElementsAdjust;
        	dragElementsAdjust = t_dragElementsAdjust;
        	UI_backButtonPosX = t_UI_backButtonPosX;
            break;
        }
	}

	private void SetData()
	{
		// Requires the DragElementDrawer object to carry a PuzzleElementDrawer component for Left
		// and Right.
		GameObject dragger = PuzzleSceneManager.Instance.DragElementDrawer.gameObject;
		GameObject left = dragger.GetComponent<PuzzleElementDrawer>().Left;
		GameObject right = dragger.GetComponent<PuzzleElementDrawer>().Right;
		GameObject p_cam = PuzzleSceneManager.Instance.PerspectiveCam.gameObject;
		GameObject o_cam = PuzzleSceneManager.Instance.OrthoCam.gameObject;
		Camera p_camComp = p_cam.GetComponent<Camera>();
		Camera o_camComp = o_cam.GetComponent<Camera>();
		PuzzleElementFactory factory = PuzzleElementFactory.Instance;

		// Without a UI the back button is left untouched, but the rest of the layout still
		// applies.
		if(PuzzleSceneManager.Instance.UI != null)
		{
			GameObject backButton = PuzzleSceneManager.Instance.UI.BackButton;

			// Only x changes; the button keeps its current anchored y.
			backButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(UI_backButtonPosX, backButton.GetComponent<RectTransform>().anchoredPosition.y);
		}


		// The drawer's y and the Left and Right x positions are set in local space, keeping the
		// other axes.
		Vector3 dragVect = dragger.transform.localPosition;
		dragVect.y = yPos;
		dragger.transform.localPosition = dragVect;

		Vector3 leftVect = left.transform.localPosition;
		leftVect.x = leftPos;
		left.transform.localPosition = leftVect;

		Vector3 rightVect = right.transform.localPosition;
		rightVect.x = rightPos;
		right.transform.localPosition = rightVect;

		// The cameras copy world position and rotation from the preset transforms, so an
		// unassigned preset Transform throws here.
		p_cam.transform.position = perspCamTrans.transform.position;
		p_cam.transform.rotation = perspCamTrans.transform.rotation;

		o_cam.transform.position = orthoCamTrans.transform.position;
		o_cam.transform.rotation = orthoCamTrans.transform.rotation;

		p_camComp.fieldOfView = perspCamFOV;
		o_camComp.orthographicSize = orthoCamSize;

		factory.StageScaleAdjustment = stageElementsAdjust;
		factory.DragScaleAdjustment = dragElementsAdjust;

	}
}

using UnityEngine;

public class PositionAdjustment : MonoBehaviour
{
    Aspects aspect;

    [Header("iPhoneX - 18:9")]
    [SerializeField] private Vector3 iPhoneX_Adjustment = Vector3.zero;

    [Header("16:9")]
    [SerializeField] private Vector3 _16_9_Adjustment = Vector3.zero;

    [Header("16:10")]
    [SerializeField] private Vector3 _16_10_Adjustment = Vector3.zero;

    [Header("4:3")]
    [SerializeField] private Vector3 _4_3_Adjustment = Vector3.zero;

    /// <summary>
    /// Runs once in Awake, so a change of resolution afterwards is not picked up.
    /// </summary>
    private void Awake()
    {
        // Store current aspect ratio.
        SetAspectRatio();

        Vector3 adjustment = Vector3.zero;
        switch(aspect)
        {
            // Adjustments will be probably needed only for 18:9 aspect ratio.
            case Aspects._18_9:
                adjustment = iPhoneX_Adjustment;
                break;
            case Aspects._16_10:
                adjustment = _16_10_Adjustment;
                break;
            case Aspects._16_9:
                adjustment = _16_9_Adjustment;
                break;
            case Aspects._4_3:
                adjustment = _4_3_Adjustment;
                break;
        }

        // Adjust UI and update inital rect values.
        transform.localPosition += adjustment;
        InitialRectVals initVals = GetComponent<InitialRectVals>();
        if (initVals != null)
        { initVals.UpdateValues(); }
    }

    private void SetAspectRatio()
    {
        // Store the game's screen or window size, not the desktop's resolution.
        Resolution res = new Resolution { width = Screen.width, height = Screen.height };

        // Apply matice format so Width and Height won't be factored into the value.
        // As author well is not fully aware if orientation is impacting anything or not, taking safe approach.
        float aspect = (float) Mathf.Max(res.width, res.height) / (float) Mathf.Min(res.width, res.height);

        // Algorithm below might not be as accurate as we wanted, need for manual setup in prefab maybe.
        // Floats could be also used as divider
        if (aspect >= 1.8f) 
        {
            // 18:9 Aspect.
            this.aspect = Aspects._18_9;
        } 
        else if (aspect > 1.7f && aspect < 1.8)
        {
            // 16:9 Aspect.
            this.aspect = Aspects._16_9;
        } 
        else if (aspect >= 1.5f && aspect < 1.7)
        {
            // 16:10 Aspect.
            this.aspect = Aspects._16_10;
        }
        else
        {
            // 4:3 Aspect.
            this.aspect = Aspects._4_3;
        }
    }

    private enum Aspects
    {
        _18_9,
        _16_10,
        _16_9,
        _4_3
    }
}

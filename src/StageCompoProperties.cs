/*
 * Holds the stage's placement points and eight template objects whose ContinuousTurning settings
 * define each TurnType. SetTransforms moves big and ordinary objects onto points in array order.
 * SetStageTurningScript, SetToUpWorldTurn and SetToUpWorldTurnClockwise copy a template's settings
 * onto an element's ContinuousTurning through SetValues. SetRotateToCamera instead points an
 * element's ContinuousTurning at a target, and BigObjectCount reports how many points accept big
 * objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageCompoProperties : MonoBehaviour
{
    public enum TurnType
    {
        None,
        Right_Local_Clockwise,
        Right_Local,
        Forward_Local_Clockwise,
        Forward_Local,
        Up_World_Clockwise,
        Up_World,
        Up_Local_Clockwise,
        Up_Local
    }

    /// <summary>
    /// One slot on the stage: where an object goes, whether the slot is reserved for big objects,
    /// and which turn settings an element placed there receives.
    /// </summary>
    [System.Serializable]
    public struct StagePoint
    {
        public Transform point;
        public bool bigElement;
        public TurnType turnType;
    }

    [HideInInspector]
    public StagePoint[] stagePoints;

    // TurnType objects
    public GameObject Forward_Local;
    public GameObject Forward_Local_Clockwise;

    public GameObject Right_Local;
    public GameObject Right_Local_Clockwise;

    public GameObject Up_Local;
    public GameObject Up_Local_Clockwise;

    public GameObject Up_World;
    public GameObject Up_World_Clockwise;

    /// <summary>
    /// Places objToSetBig on the big points and objToSetCasual on the rest, each by index in
    /// stagePoints order.
    /// </summary>
    public void SetTransforms(GameObject[] objToSetBig, GameObject[] objToSetCasual)
    {
        List<StagePoint> smallPoints = new List<StagePoint>();
        List<StagePoint> bigPoints = new List<StagePoint>();
        foreach(StagePoint p in stagePoints)
        {
            if(p.bigElement)
            {
                bigPoints.Add(p);
            }
            else
            {
                smallPoints.Add(p);
            }
        }

        // Big points left over once objToSetBig runs out join the end of the ordinary pool. With 3
        // big points and 1 big object, the second and third big points follow the existing small
        // points. Big objects beyond the number of big points are not moved.
        for(int i = 0; i < bigPoints.Count; i++)
        {
            if(i > objToSetBig.Length - 1)
            {
                smallPoints.Add(bigPoints[i]);
                continue;
            }

            objToSetBig[i].transform.position = bigPoints[i].point.position;
            objToSetBig[i].transform.rotation = bigPoints[i].point.rotation;
        }

        // objToSetCasual must not outnumber the pooled points, or the list indexer throws
        // ArgumentOutOfRangeException.
        for(int i = 0; i < objToSetCasual.Length; i++)
        {
            objToSetCasual[i].transform.position = smallPoints[i].point.position;
            objToSetCasual[i].transform.rotation = smallPoints[i].point.rotation;
        }
    }

    int GetStagePointsCount()
    {
        return stagePoints.Length;
    }

    /// <summary>
    /// index refers to stagePoints and must be in range. A ContinuousTurning is added when missing,
    /// then configured from the matching template and enabled.
    /// </summary>
    public void SetStageTurningScript(GameObject element, int index)
    {
        TurnType tempTurnType = stagePoints[index].turnType;

        if(!element.GetComponent<ContinuousTurning>())
        {
            element.AddComponent<ContinuousTurning>();
        }
        // A point with TurnType.None turns like Up_World.
        if (tempTurnType == TurnType.None)
            tempTurnType = TurnType.Up_World;
        switch(tempTurnType)
        {
            case TurnType.Forward_Local:
                SetValues(element.GetComponent<ContinuousTurning>(), Forward_Local.GetComponent<ContinuousTurning>());
                element.GetComponent<ContinuousTurning>().enabled = true;
                break;
            case TurnType.Forward_Local_Clockwise:
                SetValues(element.GetComponent<ContinuousTurning>(), Forward_Local_Clockwise.GetComponent<ContinuousTurning>());
                element.GetComponent<ContinuousTurning>().enabled = true;
                break;
            case TurnType.Right_Local:
                SetValues(element.GetComponent<ContinuousTurning>(), Right_Local.GetComponent<ContinuousTurning>());
                element.GetComponent<ContinuousTurning>().enabled = true;
                break;
            case TurnType.Right_Local_Clockwise:
                SetValues(element.GetComponent<ContinuousTurning>(), Right_Local_Clockwise.GetComponent<ContinuousTurning>());
                element.GetComponent<ContinuousTurning>().enabled = true;
                break;
            case TurnType.Up_Local:
                SetValues(element.GetComponent<ContinuousTurning>(), Up_Local.GetComponent<ContinuousTurning>());
                element.GetComponent<ContinuousTurning>().enabled = true;
                break;
            case TurnType.Up_Local_Clockwise:
                SetValues(element.GetComponent<ContinuousTurning>(), Up_Local_Clockwise.GetComponent<ContinuousTurning>());
                element.GetComponent<ContinuousTurning>().enabled = true;
                break;
            case TurnType.Up_World:
                SetValues(element.GetComponent<ContinuousTurning>(), Up_World.GetComponent<ContinuousTurning>());
                element.GetComponent<ContinuousTurning>().enabled = true;
                break;
            case TurnType.Up_World_Clockwise:
                SetValues(element.GetComponent<ContinuousTurning>(), Up_World_Clockwise.GetComponent<ContinuousTurning>());
                element.GetComponent<ContinuousTurning>().enabled = true;
                break;
            case TurnType.None:
            default:
                break;
        }
    }

    /// <summary>
    /// Copies childObject, clockwise, forward, local, right and up from template c2 onto c1, then
    /// has c1 apply them through SetCustomRotate. Nothing is copied if either component is missing,
    /// such as a template without ContinuousTurning, though SetStageTurningScript still enables c1.
    /// </summary>
    void SetValues(ContinuousTurning c1, ContinuousTurning c2)
    {
        if (c1 && c2)
        {
            c1.childObject = c2.childObject;
            c1.clockwise = c2.clockwise;
            c1.forward = c2.forward;
            c1.local = c2.local;
            c1.right = c2.right;
            c1.up = c2.up;

            c1.SetCustomRotate();
        }
    }

    public void SetToUpWorldTurn(ContinuousTurning c1)
    {
        SetValues(c1, Up_World.GetComponent<ContinuousTurning>());
    }

    public void SetToUpWorldTurnClockwise(ContinuousTurning c1)
    {
        SetValues(c1, Up_World_Clockwise.GetComponent<ContinuousTurning>());

    }

    /// <summary>
    /// Counts the points flagged bigElement, not the objects placed on them.
    /// </summary>
    public int BigObjectCount()
    {
        int count = 0;
        foreach (StagePoint element in stagePoints)
        {
            if (element.bigElement) count++;
        }
        return count;
    }

    /// <summary>
    /// Ensures the element has a ContinuousTurning and enables it, then passes it the target
    /// through SetRotateToCamera. No template values are copied.
    /// </summary>
    public void SetRotateToCamera(GameObject element, GameObject target)
    {
        if (!element.GetComponent<ContinuousTurning>())
        {
            element.AddComponent<ContinuousTurning>();
        }

        element.GetComponent<ContinuousTurning>().enabled = true;
        element.GetComponent<ContinuousTurning>().SetRotateToCamera(target);
    }
}

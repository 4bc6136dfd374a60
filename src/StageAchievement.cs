/*
 * Holds one stage reward: the puzzle element to gift, whether it fires before a stage starts or
 * after it finishes, and a finished flag that SaveAchievementDone sets and Fired reads, kept only
 * as a plain field.
 */
using UnityEngine;

[System.Serializable]
public class StageAchievement : MonoBehaviour
{
    [SerializeField] private PuzzleElementSetup elementToGift = null;
    private bool finished = false;
    [SerializeField] Type aType;
    string ppAdd = "_achieved";

    public PuzzleElementSetup ElementToGift => elementToGift;
    /// <summary>
    /// Reads and writes the shape on the gifted element itself, so elementToGift must be assigned
    /// first.
    /// </summary>
    public PuzzleElementSetup.ElementShape ShapeToGift
    {
        get => elementToGift.shape;
        set { elementToGift.shape = value; }
    }

    public Type AType
    {
        get => aType;
        set { aType = value; }
    }

    public bool Fired()
    {
        return finished;
    }

    public void Firing()
    {
        Debug.Log("Achieving: " + ShapeToGift);
    }

    public void SaveAchievementDone()
    {
        finished = true;
    }

    public void SetElementToGift(PuzzleElementSetup setup)
    {
        elementToGift = setup;
    }
    
    public enum Type
    {
        BeforeStageStarts,
        AfterStageFinished
    }
}

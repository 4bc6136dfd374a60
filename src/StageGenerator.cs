using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds a generated stack stage: the stage root with its points, the stage pieces as match
/// templates, walls on the points left free, and the drawer's drag pieces.
/// </summary>
public class StageGenerator : MonoBehaviour
{
    [SerializeField] private GameObject stagePrefab;
    [SerializeField] private Wall wallPrefab;

    private GameObject stage;

    public void ClearStage()
    {
        if (stage != null)
            Destroy(stage);
        stage = null;
    }

    public void DeployObjects(PuzzleElementSetup[] stageElements, PuzzleElementSetup[] dragElements, bool allowWalls, bool wallsForced, int elementsLeft, int matchCount, bool upsideDown, ChapterButtonsType gameType)
    {
        ClearStage();
        PuzzleSceneManager manager = PuzzleSceneManager.Instance;
        Transform parent = manager.PuzzleTemplateParent;
        stage = Instantiate(stagePrefab, parent.position, parent.rotation);
        StageCompoProperties props = stage.GetComponent<StageCompoProperties>();

        // Point indices split as SetTransforms splits them.
        List<int> bigPoints = new List<int>();
        List<int> smallPoints = new List<int>();
        for (int i = 0; i < props.stagePoints.Length; i++)
        {
            if (props.stagePoints[i].bigElement)
                bigPoints.Add(i);
            else
                smallPoints.Add(i);
        }

        // Every size but small has the casual (big) scale; big pieces beyond the big points stand
        // on small ones.
        List<GameObject> big = new List<GameObject>();
        List<GameObject> casual = new List<GameObject>();
        foreach (PuzzleElementSetup setup in stageElements)
        {
            GameObject piece = PuzzleElementFactory.Instance.GetElement(setup, true);
            PuzzleElement element = piece.GetComponent<PuzzleElement>();
            element.isTemplate = true;
            element.MatchCount = matchCount;
            piece.transform.SetParent(stage.transform, false);
            if (setup.size != PuzzleElementSetup.ElementSize.small && big.Count < bigPoints.Count)
                big.Add(piece);
            else
                casual.Add(piece);
        }

        // Unused big points follow the small ones, as in SetTransforms.
        smallPoints.AddRange(bigPoints.Skip(big.Count));
        props.SetTransforms(big.ToArray(), casual.ToArray());
        for (int i = 0; i < big.Count; i++)
            props.SetStageTurningScript(big[i], bigPoints[i]);
        for (int i = 0; i < casual.Count; i++)
            props.SetStageTurningScript(casual[i], smallPoints[i]);

        if (allowWalls || wallsForced)
        {
            for (int i = casual.Count; i < smallPoints.Count; i++)
            {
                Transform point = props.stagePoints[smallPoints[i]].point;
                Instantiate(wallPrefab, point.position, point.rotation, stage.transform);
            }
        }

        // The shape-unlock stage gifts its first piece before it starts.
        if (wallsForced)
        {
            StageAchievement achievement = stage.AddComponent<StageAchievement>();
            achievement.SetElementToGift(new PuzzleElementSetup(stageElements[0]));
            achievement.AType = StageAchievement.Type.BeforeStageStarts;
        }

        manager.CurrentStageUpsideDown = upsideDown;
        manager.SetupStage(stage, elementsLeft);

        List<bool> isBig = dragElements.Select(e => e.size != PuzzleElementSetup.ElementSize.small).ToList();
        manager.elementDrawer.SetDrawerElements(dragElements.ToList(), isBig, stageElements);
    }
}

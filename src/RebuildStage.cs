/*
 * Turns the rebuild objects of a chapter into per-ministage data for PuzzleSceneManager.
 * GetMiniStageData builds one MinistageInfo for each index from 0 to the highest miniStageIndex in
 * objects. CollectData fills each one with the matching rebuild objects plus a scaling, rotation
 * and setup for every drag element, then hides those objects. OverrideElementColors pushes any
 * non-random color set on an entry onto that element's setup.
 */
using UnityEngine;
using System.Collections.Generic;

public class RebuildStage : ChapterRuleset
{
    [System.Serializable]
    public struct RebuildObject
    {
        public int miniStageIndex;
        public GameObject rebuildObject;
        public PuzzleElementSetup.ElementColor color;
        public float maxScaleOverride;

    }

    [HideInInspector]
    public RebuildObject[] objects;

    public void OverrideElementColors()
    {
        foreach (var item in objects)
        {
            if (item.rebuildObject != null && item.color != PuzzleElementSetup.ElementColor.random)
            {
                item.rebuildObject.GetComponent<PuzzleElement>().ElementSetup.color = item.color;
            }
        }
    }

    public PuzzleSceneManager.MinistageInfo[] GetMiniStageData()
    {
        int topIndex = GetTopMinistageIndex();
        int miniStageCount = topIndex + 1; // zero based index
        PuzzleSceneManager.MinistageInfo[] info = new PuzzleSceneManager.MinistageInfo[miniStageCount];

        for (int i = 0; i < miniStageCount; i++)
        {
            info[i] = CollectData(i);
        }

        return info;
    }

    private PuzzleSceneManager.MinistageInfo CollectData(int miniStageIndex)
    {
        PuzzleSceneManager.MinistageInfo info = new PuzzleSceneManager.MinistageInfo();
        List<GameObject> rebuildObjects = new List<GameObject>();
        List<Vector3> dragElementScalings = new List<Vector3>();
        List<PuzzleElementSetup> dragElementSetups = new List<PuzzleElementSetup>();
        List<Quaternion> dragElementRotations = new List<Quaternion>();

        foreach (RebuildObject o in objects)
        {
            if (o.miniStageIndex == miniStageIndex)
            {
                rebuildObjects.Add(o.rebuildObject);
                // Limits the length of the parent's scale vector, not each axis: a parent scale of
                // (2,2,2), about 3.46 long, becomes about (0.87,0.87,0.87) under the default cap
                // of 1.5. A nonzero maxScaleOverride replaces that cap.
                Vector3 s = Vector3.ClampMagnitude(o.rebuildObject.transform.parent.localScale, 1.5f);
                if (o.maxScaleOverride != 0)
                    s = Vector3.ClampMagnitude(o.rebuildObject.transform.parent.localScale, o.maxScaleOverride);

                dragElementScalings.Add(s);
                dragElementRotations.Add(o.rebuildObject.transform.parent.rotation);
                dragElementSetups.Add(o.rebuildObject.GetComponent<PuzzleElement>().ElementSetup);

                o.rebuildObject.SetActive(false);
            }
        }

        // Asks for 0 to 3 extra drag elements, since the integer Random.Range excludes its upper
        // bound.
        PuzzleElementSetup[] randomElements = GetAdditionalDragElements(rebuildObjects, Random.Range(0, 4));

        foreach (PuzzleElementSetup e in randomElements)
        {
            dragElementSetups.Add(e);
            // Extras take the average axis of the first collected scaling, so this index needs at
            // least one rebuild object whenever extras come back. For example, (0.87,0.87,0.87)
            // gives every extra a size of 0.87.
            float size = Mathf.Clamp((dragElementScalings[0].x + dragElementScalings[0].y + dragElementScalings[0].z) / 3, -1.5f, 1.5f);
            dragElementScalings.Add(Vector3.one * size);
            dragElementRotations.Add(Quaternion.Euler(new Vector3(Random.Range(-30f, 30f), Random.Range(-15f, 0f), 0)));
        }

        info.dragElementSetups = dragElementSetups.ToArray();
        info.dragElementScalings = dragElementScalings.ToArray();
        info.rebuildObjects = rebuildObjects.ToArray();
        info.miniStageindex = miniStageIndex;
        info.dragElementRotations = dragElementRotations.ToArray();

        return info;
    }

    private int GetTopMinistageIndex()
    {
        // Starting at 0 means an empty objects array still yields one ministage, and negative
        // indices never raise the count.
        int index = 0;

        foreach (RebuildObject o in objects)
        {
            if (o.miniStageIndex > index)
                index = o.miniStageIndex;
        }

        return index;
    }
}

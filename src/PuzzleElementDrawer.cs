/*
 * Fills a row of attachment slots with puzzle elements taken from a stored list, spaces the filled
 * slots between two end markers, and refills slots as matches are made. Each SetDrawerElements
 * overload clears any leftover elements and stores the new list, in some overloads with size flags
 * or with scalings and rotations. It then collects the child attachment helpers, spawns one
 * element per slot until the list runs out, and lays the slots out. Awake creates the rope holders
 * and subscribes a refill handler to the scene manager's correct-match event, picking the rebuild
 * variant when that dragging type is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PuzzleElementDrawer : MonoBehaviour
{
    [SerializeField] private GameObject ropeHolderPrefab;
    [SerializeField] bool randomElementSelection = true;
    [SerializeField] bool spawnInSets = true;
    /// <summary>
    /// Number of rope holders SetupDrawer creates; each SetDrawerElements call lowers it to the
    /// stored list's size when that is smaller, and nothing raises it again.
    /// </summary>
    [SerializeField] int elementsInDrawer = 4;
    /// <summary>
    /// World-space gap between neighbouring slots; the row's width is capped at the distance
    /// between the two end markers.
    /// </summary>
    [SerializeField] float preferredDistanceBetweenElements = 2;
    [SerializeField] Transform leftMaxPosition;
    [SerializeField] Transform rightMaxPosition;
    
    public GameObject Left { get { return leftMaxPosition.gameObject; } }
    public GameObject Right { get { return rightMaxPosition.gameObject; } } 
    public PuzzleElementAttachmentHelper[] ElementAttachers { get { return elementAttachers; }}
    public int ElementPositionCount { get { return elementAttachers.Length; } }
    /// <summary>
    /// Counts slots that currently hold an element; the refill handlers use it to tell whether a
    /// set is finished.
    /// </summary>
    int CurrentElementsOnDrawer { get { 
            int count = 0;
            foreach (var attacher in elementAttachers)
                if (attacher.IsElementAttached)
                    count++;
            return count;
        } }

    /// <summary>
    /// Destroys elements still attached from a previous fill and resets each slot's SpawnedOnce
    /// flag; does nothing before the first fill, while elementAttachers is null.
    /// </summary>
    void ClearLeftElements()
    {
        if (elementAttachers != null && elementAttachers.Length > 0)
        {
            foreach (var attacher in elementAttachers)
            {
                if (attacher != null && attacher.IsElementAttached)
                    attacher.DestroyAttachedElement();
                
                if (attacher != null)
                    attacher.SpawnedOnce = false;
            }
        }
    }

    PuzzleElementAttachmentHelper[] elementAttachers;
    /// <summary>
    /// Elements not yet spawned; spawning removes entries, so its count is what remains.
    /// </summary>
    List<PuzzleElementSetup> storedElements;
    /// <summary>
    /// Scalings and rotations run parallel to storedElements in the array overload.
    /// </summary>
    List<Vector3> scalings;
    List<Quaternion> rotations;
    List<bool> isBigElement;

    public void Awake()
    {
        SetupDrawer();

        if (PuzzleSceneManager.Instance.DraggingType == PuzzleSceneManager.DraggingMode.rebuild)
        {
            PuzzleSceneManager.Instance.onCorrectMatch -= SpawnNextElementRebuild;
            // Removing the handler first leaves at most one subscription from this drawer.
            PuzzleSceneManager.Instance.onCorrectMatch += SpawnNextElementRebuild;
        }
        else
        {
            PuzzleSceneManager.Instance.onCorrectMatch -= SpawnNextElement;
            PuzzleSceneManager.Instance.onCorrectMatch += SpawnNextElement;
        }
    }

    public void SetDrawerElements(List<PuzzleElementSetup> puzzleElementsToStore)
    {
        ClearLeftElements();

        storedElements = puzzleElementsToStore;
        elementsInDrawer = Mathf.Min(elementsInDrawer, storedElements.Count);

        elementAttachers = GetComponentsInChildren<PuzzleElementAttachmentHelper>();

        int count = 0;
        foreach (var attacher in elementAttachers)
        {
            // Filling stops once the list is empty, so later slots stay empty and count equals the
            // number filled.
            if (storedElements.Count <= 0)
                break;

            SpawnElement(attacher);
            count++;
        }

        SetupRopePositions(count);
    }
    public void SetDrawerElements(List<PuzzleElementSetup> puzzleElementsToStore, List<bool> _isBigElement, PuzzleElementSetup[] stageElements) {
        ClearLeftElements();
        
        storedElements = puzzleElementsToStore;
        isBigElement = _isBigElement;
        elementsInDrawer = Mathf.Min(elementsInDrawer, storedElements.Count);

        // Flags are mapped by index, so _isBigElement needs at least as many entries as the list;
        // a repeated element keeps its last flag.
        isBigByElement.Clear();
        for (int i = 0; i < storedElements.Count; i++)
            isBigByElement[storedElements[i]] = isBigElement[i];
        
        // Shuffles up to five times until at least two of the first four entries match stage
        // elements; skipped when selection isn't random or in rebuild mode, and only one shuffle
        // is done when fewer than five elements are stored.
        for (int k = 0; k < 5; k++) {
            if (!randomElementSelection || PuzzleSceneManager.Instance.draggingMode == PuzzleSceneManager.DraggingMode.rebuild) { break; }
            storedElements.Shuffle();

            if (storedElements.Count < 5) { break; }
            
            int correctCount = 0;
            // An entry that matches two stage elements counts twice; e.g. entries 0 and 3 each
            // matching once give 2, so the shuffle is kept.
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < stageElements.Length; j++) {
                    if (PuzzleSceneManager.Instance.AreElementsEqual(stageElements[j], storedElements[i]))
                        correctCount++;
                }
            
            if (correctCount >= 2) { break; }

            // After the fifth failed attempt the last shuffle stays and an error is logged.
            if (k == 4) {
                Debug.LogError("couldn't find at least two correct elements. Something went wrong.");
            } else {
                Debug.Log("reshuffling drawer elements");
            }
        }

        elementAttachers = GetComponentsInChildren<PuzzleElementAttachmentHelper>();

        int count = 0;
        foreach(var attacher in elementAttachers)
        {
            if (storedElements.Count <= 0)
                break;

            SpawnElement(attacher);
            count++;
        }

        SetupRopePositions(count);
    }
    public void SetDrawerElements(PuzzleElementSetup[] puzzleElementsToStore, Vector3[] additionalScalings, Quaternion[] _rotations)
    {
        ClearLeftElements();

        // Copied into lists because spawning removes entries.
        storedElements = puzzleElementsToStore.ToList();
        scalings = additionalScalings.ToList();
        rotations = _rotations.ToList();
        elementsInDrawer = Mathf.Min(elementsInDrawer, storedElements.Count);

        elementAttachers = GetComponentsInChildren<PuzzleElementAttachmentHelper>();

        int count = 0;
        foreach (var attacher in elementAttachers)
        {
            if (storedElements.Count <= 0)
                break;

            SpawnElement(attacher, true);
            count++;
        }

        SetupRopePositions(count);
    }

    Coroutine spawnroutine;
    private void StartSpawnRoutine()
    {
        // Stopping any earlier run keeps two routines from filling slots at once.
        if (spawnroutine != null)
            StopCoroutine(spawnroutine);

        spawnroutine = StartCoroutine(MenuSpawnRoutine());
    }

    public void StopSpawnRoutine()
    {
        if (spawnroutine != null)
            StopCoroutine(spawnroutine);
    }

    IEnumerator MenuSpawnRoutine()
    {
        foreach (var attacher in elementAttachers)
        {
            // Waits 0.75 seconds before each slot, then ends once the list is empty.
            yield return new WaitForSeconds(0.75f);

            Debug.Log("Spawning");
            if (storedElements.Count <= 0)
            {
                Debug.Log("Spawning End");
                break;
            }

            SpawnElement(attacher);
        }
    }

    #region Drawer Setup

    public void SetupDrawer()
    {
        // Every rope holder starts at the right end marker until SetupRopePositions moves the
        // filled slots.
        for (int i = 0; i < elementsInDrawer; i++)
            Instantiate(ropeHolderPrefab, rightMaxPosition.position, Quaternion.identity, transform);
    }

    void SetupRopePositions(int elementCount)
    {
        // Example: markers at x=0 and x=10, gap 2, three elements: maxDistance is 2*2=4, so offset
        // becomes 4, start is 5-2=3, delta is 2, placing slots at x=3, 5, 7. One element gives
        // zero width and sits at the middle.
        var offset = rightMaxPosition.position - leftMaxPosition.position;
        var middle = leftMaxPosition.position + offset / 2;

        // the maximum distance between the outermost elements is the chosen distance times the number of gaps between elements
        var maxDistance = offset.normalized * preferredDistanceBetweenElements * (elementCount - 1);
        // cap at the maximum distance
        if (maxDistance.sqrMagnitude < offset.sqrMagnitude)
            offset = maxDistance;

        var startPosition = middle - offset / 2;
        var delta = Vector3.zero;
        if (elementCount > 1)
            delta = offset / (elementCount - 1);

        // The loop moves slots in child order and runs for as many slots as currently hold an
        // element.
        for (int i = 0; i < CurrentElementsOnDrawer; i++)
        {
            elementAttachers[i].transform.position = startPosition + i * delta;
        }
    }
    #endregion

    #region Element Spawning

    private void SpawnNextElement(PuzzleElement lastMatchedElement)
    {
        if (lastMatchedElement == null)
            return;

        if (storedElements.Count <= 0)
            return;

        // With spawnInSets nothing spawns until every slot is empty; then only the slot of the
        // last matched element is refilled.
        if (spawnInSets && CurrentElementsOnDrawer > 0)
            return;

        SpawnElement(lastMatchedElement.relatedElementAttachmentHelper);
    }

    public void SpawnNextElementRebuild(PuzzleElement lastMatchedElement)
    {
        if (lastMatchedElement == null)
            return;

        if (storedElements.Count <= 0)
            return;

        if (spawnInSets && CurrentElementsOnDrawer > 0)
            return;

        // Same rules as SpawnNextElement but with scaling and rotation; Awake subscribes this one
        // when the dragging type is rebuild.
        SpawnElement(lastMatchedElement.relatedElementAttachmentHelper, true);
    }

    bool wasLastSpawnedElementBig = false;
    bool initializedOnce = false;

    void SpawnElement(PuzzleElementAttachmentHelper attacher)
    {
        PuzzleElementSetup element;

        // After a big element a small one is preferred; if none remain, a warning is logged, the
        // next element is taken and the flag stays set. Elements without a flag count as small.
        if (wasLastSpawnedElementBig) {
            element = GetSmallElement();
            if (element == null) {
                Debug.LogWarning("no small elements left to spawn");
                element = storedElements.Dequeue();
            } else {
                wasLastSpawnedElementBig = false;
            }
        } else {
            element = storedElements.Dequeue();
            wasLastSpawnedElementBig = isBigByElement.ContainsKey(element) && isBigByElement[element];
        }
        attacher.AttachElement(element);
    }

    private Dictionary<PuzzleElementSetup, bool> isBigByElement = new Dictionary<PuzzleElementSetup, bool>();
    
    /// <summary>
    /// Returns the first element flagged small and removes it from storage, or null; unflagged
    /// elements are skipped.
    /// </summary>
    private PuzzleElementSetup GetSmallElement() {
        foreach (PuzzleElementSetup element in storedElements) {
            if (isBigByElement.ContainsKey(element) && !isBigByElement[element]) {
                storedElements.Remove(element);
                return element;
            }
        }

        return null;
    }
    #endregion

    void SpawnElement(PuzzleElementAttachmentHelper attacher, bool withScalingAndRotation)
    {
        // Outside rebuild mode each list is drawn from by its own Random call; in rebuild mode all
        // three are dequeued together, so they stay aligned by index.
        if (PuzzleSceneManager.Instance.draggingMode != PuzzleSceneManager.DraggingMode.rebuild) {
            attacher.AttachElement(storedElements.Random(true), scalings.Random(true), rotations.Random(true));
        } else {
            attacher.AttachElement(storedElements.Dequeue(), scalings.Dequeue(), rotations.Dequeue());
        }
    }
}

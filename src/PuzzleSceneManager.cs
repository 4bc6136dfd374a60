/*
 * Runs a puzzle chapter scene in one of four dragging modes. Start either generates stacking
 * stages through the ChapterRuleset, instantiates the first puzzle set prefab for display or
 * rebuilding, or fills the menu drawer. Draggers report matches into lists that a coroutine drains
 * one entry per frame, counting down elementsLeft or currentMiniSolveCount until the stage, mini
 * stage or chapter advances. Transitions are DOTween sequences that slide the stage and element
 * drawer in and out, and a pending stage achievement can pause them to show a crate before they
 * resume. currentStage, stageCount, the drag list and the finishingChapter flag are shared by all
 * of these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class PuzzleSceneManager : WonderSingleton<PuzzleSceneManager>
{
    /// <summary>
    /// Created from Resources in AwakeSingleton for every mode except menu, so in menu scenes it
    /// stays null and Start only logs.
    /// </summary>
    private SceneArranger sceneArranger;

    public PuzzleElementDrawer elementDrawer;
    public Transform puzzleTemplateParent;
    /// <summary>
    /// Scratch counter rebuilt by SetupDragElementsData and GetCurrentElementsLeft and zeroed by
    /// ClearDragElementsData.
    /// </summary>
    private int overrideElementsLeft = 0;

    public UICanvasHandler UI;

    /// <summary>
    /// Selects the branch Start takes and the dragger type AddPuzzleComponent attaches; menu mode
    /// is also kept out of the stage tweens and UI calls.
    /// </summary>
    public DraggingMode draggingMode;

    private GameObject achievementCanvas;

    public DynamicShadowProjector.DrawTargetObject shadowCam;

    [Header("Stage Set Settings")]
    [SerializeField] private bool stageTurnable;
    [SerializeField] private bool objectTurnsStage;

    [Header("Puzzle Set Settings")]
    [HideInInspector, SerializeField] private bool randomSetSelection;
    [HideInInspector, SerializeField] private List<PuzzleSet> puzzleSets;
    /// <summary>
    /// Set by SetupStage or SetupDragElementsData and decremented by MatchingRoutine for each
    /// counted match; reaching zero ends the current stage.
    /// </summary>
    private int elementsLeft;
    /// <summary>
    /// Read from LevelManager in stack mode and 0 in the other modes; it is raised when a stage or
    /// rebuild chapter completes and then passed to LevelManager.UpdateProgress.
    /// </summary>
    private int currentStage;
    private float startAngleY = -30f;

    /// <summary>
    /// Copied from the ruleset only in SetupStage, so EndOfChapter and the end-of-chapter test in
    /// MatchingRoutine rely on a stage having been set up.
    /// </summary>
    private int stageCount;

    private ChapterRuleset ruleset;

    private Camera perspectiveCam;
    private Camera orthoCam;        // puzzle camera at the moment

    /// <summary>
    /// Draggers registered through AddDragElement; destroyed entries are tolerated by the null
    /// checks in CurrentActiveDragElements and ClearDraggingElements.
    /// </summary>
    private List<PuzzleElementDragger> currentDraggedElements = new List<PuzzleElementDragger>();

    /// <summary>
    /// Filled from the RebuildStage by GetMiniStageData; each entry describes one mini stage, and
    /// index 0 is set up first.
    /// </summary>
    private MinistageInfo[] miniStageInfos;
    private int allMiniStagesCount;
    /// <summary>
    /// Rebuild objects still to fill in the current mini stage; OnCorrectRebuildMatch advances the
    /// mini stage when it reaches zero.
    /// </summary>
    private int currentMiniSolveCount = 0;

    private GameObject[] currentAdditionalObjects;
    private GameObject[] currentRebuildObjects;

    private int currentMiniStageIndex = 0;

    [SerializeField] private GameObject shadowPlane;
    [SerializeField] private GameObject wellDoneConfetti;

    /// <summary>
    /// Stage element from the last match of a stack chapter; FinishChapter_Seq leaves it out of the
    /// first dance loop and makes it dance last.
    /// </summary>
    private GameObject lastOnFinalStage;
    /// <summary>
    /// Drives the sound chosen by MatchChainCombo; it is kept between 0 and 5.
    /// </summary>
    private int matchComboCount;

    public GameObject DragElementDrawer
    {
        get { return elementDrawer.gameObject; }
    }

    public Transform PuzzleTemplateParent
    {
        get { return puzzleTemplateParent; }
    }

    public DraggingMode DraggingType
    {
        get { return draggingMode; }
    }

    #region Element Compare Settings

    [Header("Element Compare Settings")]
    private bool checkElementShape = true;
    private bool checkElementColor = true;
    private bool checkElementSize = true;
    private bool checkElementNumber = true;

    #endregion

    #region Game Settings

    private bool currentStageUpsideDown = false;
    /// <summary>
    /// Captured in Start before any tween moves the drawer; show sequences slide it back to this
    /// local Y.
    /// </summary>
    private Vector3 elementDrawInitialLocalPos;

    /// <summary>
    /// Initialised with empty delegates so they can be invoked without a null check even when
    /// nobody subscribes.
    /// </summary>
    public event Action<PuzzleElement> onCorrectMatch = delegate { };
    public event Action onIncorrectMatch = delegate { };
    public event Action<PuzzleElement> onElementPullOff = delegate { };


    #endregion

    #region Datastructures

    /// <summary>
    /// elementsToMatch and coherentStageElements are paired by position: entry 0 of each is a
    /// dropped element and the stage element it landed on. They must be filled in the same order,
    /// because MatchingRoutine reads index 0 of both whenever elementsToMatch is non-empty.
    /// </summary>
    private List<PuzzleElement> elementsToMatch = new List<PuzzleElement>();
    private List<GameObject> coherentStageElements = new List<GameObject>();
    /// <summary>
    /// Objects registered through AddFinalStageElements; FinishChapter_Seq moves them to their
    /// dance location instead of making them jump.
    /// </summary>
    private List<GameObject> onFinalStage = new List<GameObject>();

    #endregion

    #region Getter and Setter

    public bool StageTurnable
    {
        get { return stageTurnable; }
        set
        {
            stageTurnable = value;
        }
    }

    public bool ObjectTurnsStage
    {
        get
        {
            return objectTurnsStage;
        }
        set
        {
            objectTurnsStage = value;
        }
    }

    public int PuzzleSetsCount { get { return puzzleSets.Count; } }
    public int Elementsleft { get { return elementsLeft; } }
    public int CurrentStage { get { return currentStage; } }
    public Camera PerspectiveCam { get { return perspectiveCam; } }
    public Camera OrthoCam { get { return orthoCam; } }

    public GameObject ShadowPlane
    {
        set { shadowPlane = value; }
    }

    public int StageCount { get { return stageCount; } }

    public bool CurrentStageUpsideDown
    {
        get
        {
            return currentStageUpsideDown;
        }
        set
        {
            currentStageUpsideDown = value;
        }
    }

    public int AllMiniStagesCount
    {
        get { return allMiniStagesCount; }
    }
    public int CurrentMiniSolveCount
    {
        get
        {
            return currentMiniSolveCount;
        }
    }
    public int CurrentMiniStageIndex
    {
        get
        {
            return currentMiniStageIndex;
        }
    }
    #endregion

    #region Element Dragging Management

    // Determing the state on alterating Dragging Modes
    public bool ElementsAreDragged
    {
        get
        {
            // True while at least one registered dragger still has a live GameObject.
            return CurrentActiveDragElements() > 0;
        }
    }

    private int CurrentActiveDragElements()
    {
        // Unity's overloaded null check treats destroyed draggers as null, so they stop counting
        // even though they stay in the list.
        int active = 0;

        foreach (var element in currentDraggedElements)
        {
            if (element != null && element.gameObject != null)
                active++;
        }

        return active;
    }

    public void AddDragElement(PuzzleElementDragger d)
    {
        // Duplicates are ignored, so a dragger registered twice is counted and cleared once.
        if (!currentDraggedElements.Contains(d))
        {
            currentDraggedElements.Add(d);
        }
    }

    public void RemoveDragElement(PuzzleElementDragger d)
    {
        // Removing a dragger that was never added does nothing.
        currentDraggedElements.Remove(d);
    }

    #endregion

    protected override void AwakeSingleton()
    {
        // The UI canvas is instantiated only outside menu mode and only when none was assigned in
        // the inspector.
        if (draggingMode != DraggingMode.menu && UI == null)
            UI = Instantiate(Resources.Load<UICanvasHandler>("Singletons/UICanvas"));
        LoadAchievementCanvas();

        // Runs before Start, so cameras, the arranger and the ruleset are ready by the time Start
        // branches on the mode; GetCamera returns null with an error log when a name is not found.
        LevelManager.Instance.SetupAchievements();

        perspectiveCam = GetCamera("StageCamera");
        orthoCam = GetCamera("PuzzleCamera");

        if (draggingMode != DraggingMode.menu)
        {
            if (sceneArranger == null)
                sceneArranger = Instantiate(Resources.Load<GameObject>("Singletons/SceneArranger")).GetComponent<SceneArranger>(); 
        }
        // Kept for SetupStage, which reads StageCount from it.
        ruleset = GetComponent<ChapterRuleset>();
    }

    // Use this for initialization
    void Start()
    {
        // Start initialises the arranger and UI, then builds the scene for the current dragging
        // mode.
        if (sceneArranger != null)
            sceneArranger.Init();
        else
            Debug.Log("Scene Arranger is null! This is only okay in Level Selection");

        // Recorded before any show or hide tween runs, so later slides return the drawer to its
        // scene position.
        elementDrawInitialLocalPos = elementDrawer.transform.localPosition;

        if (UI != null)
            UI.Init();

        if (draggingMode == DraggingMode.stack)
        {
            if (IAPController.Instance.IsFullVersionPurchased())
                LevelManager.Instance.SaveCurrentChapter(SceneManager.GetActiveScene().name);

            // Stack Setup
            Debug.Log("Getting Current Stage Value: " + LevelManager.Instance.CurrentStage);
            // Stack mode resumes at the stage LevelManager holds, for example stage 2 of a chapter
            // left unfinished.
            currentStage = LevelManager.Instance.CurrentStage;

            // The matching loop starts before the first stage is generated, so it is already
            // draining the queue when elements are dropped.
            StartMatchingRoutine();
            StartStageGenerating(true);
        }
        else if (draggingMode == DraggingMode.none)
        {
            currentStage = 0;
            // Deactivating the sources makes the instance created below start inactive; it is
            // activated only after being parented under puzzleTemplateParent.
            foreach (PuzzleSet set in puzzleSets)
            {
                set.puzzleTemplatePrefab.SetActive(false);
            }
            // currentStage is 0 here, so the first puzzle set is always shown.
            GameObject activeStage = Instantiate(puzzleSets[currentStage].puzzleTemplatePrefab, puzzleTemplateParent.position, Quaternion.identity, puzzleTemplateParent);
            activeStage.SetActive(true);
            ResetShadowCaster();
            foreach (PuzzleElement element in activeStage.GetComponentsInChildren<PuzzleElement>(true))
            {
                element.SetVisuals(true);
            }
        }
        else if (draggingMode == DraggingMode.rebuild)
        {
            if (IAPController.Instance.IsFullVersionPurchased())
                LevelManager.Instance.SaveCurrentChapter(SceneManager.GetActiveScene().name);

            currentStage = 0;
            foreach (PuzzleSet set in puzzleSets)
            {
                set.puzzleTemplatePrefab.SetActive(false);
            }
            GameObject activeStage = Instantiate(puzzleSets[currentStage].puzzleTemplatePrefab, puzzleTemplateParent.position, Quaternion.identity, puzzleTemplateParent);
            activeStage.SetActive(true);
            ResetShadowCaster();
            // Element colours are overridden before SetVisuals runs on the elements below.
            puzzleTemplateParent.GetComponentInChildren<RebuildStage>().OverrideElementColors();
            // Set visuals on all stage elements
            foreach (PuzzleElement element in activeStage.GetComponentsInChildren<PuzzleElement>(true))
            {
                element.SetVisuals();
            }

            Debug.Log("Getting Mini Stage Data");
            // Must run before StartRebuildMatching: it sets currentMiniSolveCount and fills the
            // drawer for mini stage 0.
            GetMiniStageData();
            Debug.Log("Got Mini Stage Data");

            StartRebuildMatching();
            Debug.Log("Started Rebuild Matching");

            // In rebuild mode this skips the stage slide and only brings the drawer back, unless a
            // BeforeStageStarts achievement is pending.
            MoveStageIn_Seq();
            Debug.Log("Moved Stage In");
        }
        else if (draggingMode == DraggingMode.menu)
        {
            currentStage = 0;
            GameObject stage = Instantiate(puzzleSets[currentStage].puzzleTemplatePrefab, puzzleTemplateParent.position, Quaternion.identity, puzzleTemplateParent);
            // The menu drawer is filled from the set's elementsToSpawn list instead of from the
            // stage contents.
            DragElementDrawer.GetComponent<PuzzleElementDrawer>().SetDrawerElements(puzzleSets[currentStage].elementsToSpawn);
            puzzleSets[currentStage].puzzleTemplatePrefab.SetActive(false);
        }
    }

    public void LoadAchievementCanvas()
    {
        // The canvas is created once, hidden; every call runs Init again on it.
        if (achievementCanvas == null)
        {
            achievementCanvas = Instantiate(Resources.Load<GameObject>("UI/AchievementCanvas"));
            achievementCanvas.SetActive(false);
        }
        if (achievementCanvas != null)
        {
            achievementCanvas.GetComponent<AchievementCanvas>().Init();
        }
    }

    #region Comparing and Element Pruduction

    public bool AreElementsEqual(PuzzleElement element1, PuzzleElement element2)
    {
        // Each enabled attribute must match. Two elements that share colour, shape and size but
        // differ in Number return false.
        if (checkElementColor && element1.Color != element2.Color)
            return false;
        if (checkElementShape && element1.Shape != element2.Shape)
            return false;
        if (checkElementSize && element1.Size != element2.Size)
            return false;
        if (checkElementNumber && element1.Number != element2.Number)
            return false;

        return true;
    }

    public bool AreElementsEqual(PuzzleElementSetup element1, PuzzleElementSetup element2)
    {
        // Same rule as the PuzzleElement overload, applied to setup data.
        if (checkElementColor && element1.color != element2.color)
            return false;
        if (checkElementShape && element1.shape != element2.shape)
            return false;
        if (checkElementSize && element1.size != element2.size)
            return false;
        if (checkElementNumber && element1.number != element2.number)
            return false;

        return true;
    }

    public void AddFinalStageElements(GameObject g)
    {
        onFinalStage.Add(g);
    }

    public void AddMatchElements(PuzzleElement element)
    {
        elementsToMatch.Add(element);
    }

    public void AddCoherentElements(GameObject g)
    {
        coherentStageElements.Add(g);
    }

    private Coroutine matching;

    private void StartMatchingRoutine()
    {
        // Stops any running loop first, so only one matching coroutine drains the queue.
        if (matching != null)
            StopCoroutine(matching);
        matching = StartCoroutine(MatchingRoutine());
    }

    private void StopMatchingRoutine()
    {
        if (matching != null)
            StopCoroutine(matching);
    }

    /// <summary>
    /// Handles at most one queued pair per frame, at end of frame. When the stage element's
    /// MatchCount is 0 or less, the drop does not count: the drag object shrinks away and the pair
    /// is popped. Otherwise elementsLeft drops by one. With elementsLeft 3 and stageCount 3 at
    /// stage 1, the third counted match makes currentStage 2 and schedules NextStage_Seq. The same
    /// event at stage 2 makes currentStage 3 and finishes the chapter.
    /// </summary>
    private IEnumerator MatchingRoutine()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();

            if (elementsToMatch.Count > 0)
            {
                // Raised for every queued pair, including pairs the MatchCount check then
                // discards.
                onCorrectMatch(elementsToMatch[0]);

                if (coherentStageElements[0].GetComponent<PuzzleElement>().MatchCount <= 0)
                {
                    coherentStageElements[0].GetComponent<PuzzleElement>().DestroyDragObjectAfterShrink(elementsToMatch[0].gameObject);
                    elementsToMatch.Dequeue();
                    coherentStageElements.Dequeue();
                    Debug.Log("Sorting out");
                }
                else
                {
                    elementsLeft--;
                    Debug.Log("Elementsleft: " + elementsLeft);

                    // NEXT STAGE
                    if (elementsLeft <= 0)
                    {
                        currentStage++;
                        // Progress is saved right away, before any transition tween runs.
                        LevelManager.Instance.UpdateProgress(SceneManager.GetActiveScene().name, currentStage);

                        if (currentStage >= stageCount)         // End of Chapter
                        {
                            coherentStageElements[0].GetComponent<PuzzleElement>().FinishingCurrentChapter(elementsToMatch[0].gameObject);

                            // Recorded before the dequeue below removes entry 0.
                            lastOnFinalStage = coherentStageElements[0];
                            elementsToMatch.Dequeue();
                            coherentStageElements.Dequeue();
                            // DOVirtual.DelayedCall with true ignores Time.timeScale, so the 0.3 s
                            // wait still elapses while time is scaled down.
                            DOVirtual.DelayedCall(0.3f, () => { FinishChapter_Seq(); }, true);
                            ResetMatchCombo();
                            // Stopping from inside ends the loop after this frame, so pairs queued
                            // later are never handled.
                            StopMatchingRoutine();
                        }
                        else                                    // End of Stage
                        {
                            coherentStageElements[0].GetComponent<PuzzleElement>().FinishingCurrentCasualStage(elementsToMatch[0].gameObject);
                            DOVirtual.DelayedCall(0.3f, () => { NextStage_Seq(); }, true);
                            elementsToMatch.Dequeue();
                            coherentStageElements.Dequeue();
                        }
                    }
                    else
                    {
                        // The second argument tells CasualMatch whether this is the chapter's last
                        // stage.
                        coherentStageElements[0].GetComponent<PuzzleElement>().CasualMatch(elementsToMatch[0].gameObject, currentStage == stageCount - 1);
                        coherentStageElements.Dequeue();
                        elementsToMatch.Dequeue();
                    }
                }
            }
        }
    }

    // Match Combo Sound
    public void MatchChainCombo()
    {
        // Consecutive calls play Bing01 to Bing04, then every further call plays Bing05. Six calls
        // give 01, 02, 03, 04, 05, 05, and ResetMatchCombo starts over at Bing01.
        matchComboCount++;
        switch (matchComboCount)
        {
            case 1:
                if (WK_Sounds_Scene.Instance != null)
                    WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.Bing01);
                break;

            case 2:
                if (WK_Sounds_Scene.Instance != null)
                    WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.Bing02);
                break;

            case 3:
                if (WK_Sounds_Scene.Instance != null)
                    WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.Bing03);
                break;

            case 4:
                if (WK_Sounds_Scene.Instance != null)
                    WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.Bing04);
                break;

            default:
                matchComboCount = 5;
                if (WK_Sounds_Scene.Instance != null)
                    WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.Bing05);
                break;
        }
    }

    public void ResetMatchCombo()
    {
        matchComboCount = 0;
    }

    #endregion

    #region Rebuild Matching

    /// <summary>
    /// A rebuild drop: the stage elements under the dragged element that it may fill, plus the
    /// dragged element itself.
    /// </summary>
    private struct MatchGroup
    {
        public PuzzleElement[] currentObjects;
        public PuzzleElement dragObject;

        public MatchGroup(PuzzleElement[] _currentObjects, PuzzleElement _dragObject)
        {
            currentObjects = _currentObjects;
            dragObject = _dragObject;
        }
    }

    private List<MatchGroup> matchGroups = new List<MatchGroup>();

    private Coroutine rebuildMatching;

    public void AddMatchGroup(PuzzleElement[] _currentObjects, PuzzleElement _dragObject)
    {
        // Queued for RebuildMatchingRoutine, which resolves groups oldest first.
        matchGroups.Add(new MatchGroup(_currentObjects, _dragObject));
    }

    private void StartRebuildMatching()
    {
        if (rebuildMatching != null)
            StopCoroutine(rebuildMatching);
        rebuildMatching = StartCoroutine(RebuildMatchingRoutine());
    }

    private void StopRebuildMatching()
    {
        if (rebuildMatching != null)
            StopCoroutine(rebuildMatching);
    }

    /// <summary>
    /// Resolves one group per frame. The first candidate that is non-null, equal to the dragged
    /// element, not yet rebuilt and marked IsRebuild wins, so candidate order decides which of
    /// several equal slots is filled. A group with no candidates, or with no winner, sends the
    /// dragged element back to the drawer.
    /// </summary>
    private IEnumerator RebuildMatchingRoutine()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();

            if (matchGroups.Count > 0)
            {
                if (matchGroups[0].currentObjects == null || matchGroups[0].currentObjects.Length == 0)
                {
                    Debug.Log("Even the first if-statement didn't work out.");
                    matchGroups[0].dragObject.gameObject.GetComponent<PuzzleElementDraggerRebuild>().SetRebuildElementBack();
                    matchGroups.Dequeue();
                    continue;
                }
                bool matched = false;
                foreach (var element in matchGroups[0].currentObjects)
                {
                    if (element == null)
                    {
                        Debug.Log("null elements");
                        continue;
                    }
                    if (!PuzzleSceneManager.Instance.AreElementsEqual(element, matchGroups[0].dragObject))
                    {
                        Debug.Log("not equal");
                        continue;
                    }
                    else if (element.RebuildDone)
                    {
                        Debug.Log("already built");
                        continue;
                    }
                    else if (!element.IsRebuild)
                    {
                        Debug.Log("not a rebuild object");
                        continue;
                    }
                    else
                    {
                        Debug.Log("matches");
                        // Marked done first so a later group of the same kind cannot fill this
                        // slot again.
                        element.SetRebuildDone(true);
                        matchGroups[0].dragObject.gameObject.GetComponent<PuzzleElementDraggerRebuild>().RebuildMatchElement(element.transform);
                        // Removed from the drag list so ClearDraggingElements does not later
                        // shrink and destroy the placed element.
                        RemoveDragElement(matchGroups[0].dragObject.gameObject.GetComponent<PuzzleElementDragger>());

                        OnCorrectRebuildMatch(matchGroups[0].dragObject);

                        if (WK_Sounds_Scene.Instance != null)
                            WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.Bing05);
                        matchGroups.Dequeue();
                        matched = true;
                        break;
                    }
                }
                if (!matched)
                {
                    Debug.Log("Any Checkup Failed");
                    matchGroups[0].dragObject.gameObject.GetComponent<PuzzleElementDraggerRebuild>().SetRebuildElementBack();
                    matchGroups.Dequeue();
                }
            }
        }

    }

    /// <summary>
    /// With two mini stages holding 2 and 3 rebuild objects, two matches raise the index to 1 and
    /// start the next mini stage, whose setup resets the count to 3. Three more matches raise the
    /// index to 2, which reaches allMiniStagesCount and finishes the chapter after 0.25 s.
    /// </summary>
    public void OnCorrectRebuildMatch(PuzzleElement element)
    {
        onCorrectMatch(element);

        currentMiniSolveCount--;

        if (currentMiniSolveCount <= 0)
        {
            currentMiniStageIndex++;
            if (currentMiniStageIndex >= allMiniStagesCount)
            {
                currentStage++;
                LevelManager.Instance.UpdateProgress(SceneManager.GetActiveScene().name, currentStage);
                DOVirtual.DelayedCall(0.25f, () => { FinishChapter_Seq(); }, true);
                // The rebuild loop ends, so groups queued after the last match are not resolved.
                StopRebuildMatching();
            }
            else
            {
                Debug.Log("Next Mini Stage");
                NextMiniStage_Seq();
            }
        }
    }

    public void OnCorrectRebuildFinishStage(PuzzleElement element)
    {
        // Ends the chapter at once, without mini stage counting or the delayed call.
        onCorrectMatch(element);

        currentStage++;
        LevelManager.Instance.UpdateProgress(SceneManager.GetActiveScene().name, currentStage);
        FinishChapter_Seq();
    }

    #endregion

    

    public bool EndOfChapter()
    {
        return (currentStage >= stageCount);
    }

    public void OnIncorrectMatch()
    {
        onIncorrectMatch();
    }

    public void OnElementPulledOff(PuzzleElement pulledOffElement)
    {
        onElementPullOff(pulledOffElement);
        // Observers are notified before the pull-off sound plays.
        OnElementPulledOff_Seq();
    }

    #region Element Dragging Managment

    // add a dragging script to gameobject of element
    public static void AddPuzzleComponent(GameObject gameObject, DraggingMode draggingMode)
    {
        // DraggingMode.none has no case, so nothing is attached in that mode.
        switch (draggingMode)
        {
            case DraggingMode.stack:
                gameObject.AddComponent<PuzzleElementDraggerStack>();
                break;
            case DraggingMode.rebuild:
                gameObject.AddComponent<PuzzleElementDraggerRebuild>();
                break;
            case DraggingMode.menu:
                gameObject.AddComponent<PuzzleElementDraggerMenu>();
                break;
        }
    }

    #endregion

    #region Miscellaneous

    Quaternion StartRot()
    {
        // With startAngleY at -30 this is a rotation of -30 degrees about Y.
        Vector3 vec = new Vector3(0, startAngleY, 0);
        return Quaternion.Euler(vec);
    }

    public Camera GetCamera(string name)
    {
        // Compares GameObject names in Camera.allCameras, which lists only enabled cameras, so a
        // disabled camera is not found.
        foreach (Camera cam in Camera.allCameras)
        {
            if (cam.gameObject.name == name)
            {
                return cam;
            }
        }

        Debug.LogError("Wrong Camera Name: " + name);
        return null;
    }

    // Correcting shadow artifacts by toggling a shadow camera.
    private Coroutine reset;

    private IEnumerator ResetShadowCaster_Routine()
    {
        // The shadow camera is narrowed to the RaycastPerspective layer for about 0.01 s, then its
        // mask is set again.
        if (shadowCam != null)
        {
            shadowCam.layerMask = 1 << LayerMask.NameToLayer("RaycastPerspective");
        }
        yield return new WaitForSeconds(0.01f);
        if (shadowCam != null)
        {
            shadowCam.layerMask = LayerMask.NameToLayer("Everything");
        }
    }

    private void ResetShadowCaster()
    {
        // A pending toggle is cancelled, so only the latest reset runs.
        if (reset != null)
            StopCoroutine(reset);
        if (shadowCam != null)
            reset = StartCoroutine(ResetShadowCaster_Routine());
        else
            Debug.Log("ShadowCam is missing. Set up for correct Shadows");
    }

    public void RotStageToTappedElement(Transform tappedObject)
    {
        // Forwarded to the UI; ignored in menu mode or when no UI exists.
        if (draggingMode != DraggingMode.menu && UI != null)
            UI.RotStageToTappedElement(tappedObject);
    }

    #endregion

    #region Dragging Managment

    private List<PuzzleElementSetup> SetupDragElementsData(GameObject stage)
    {
        // Collects setup data only from active rebuild elements, since inactive children are
        // skipped, and copies the count into elementsLeft.
        List<PuzzleElementSetup> elementSetupData = new List<PuzzleElementSetup>();
        overrideElementsLeft = 0;
        foreach (PuzzleElement element in stage.GetComponentsInChildren<PuzzleElement>())
        {
            if (element.IsRebuild)
            {
                elementSetupData.Add(element.ElementSetup);
                overrideElementsLeft++;
            }
        }

        elementsLeft = overrideElementsLeft;
        return elementSetupData;
    }

    private int GetCurrentElementsLeft(GameObject stage)
    {
        // If the stage has any rebuild element, only rebuild elements count. Otherwise each
        // template counts twice, so 3 templates and no rebuild elements give 6, while 2 rebuild
        // elements and 3 templates give 2.
        overrideElementsLeft = 0;

        bool hasRebuildElements = false;
        foreach (PuzzleElement element in stage.GetComponentsInChildren<PuzzleElement>())
        {
            if (element.IsRebuild)
            {
                hasRebuildElements = true;
                break;
            }
        }

        foreach (PuzzleElement element in stage.GetComponentsInChildren<PuzzleElement>())
        {
            if (element.IsRebuild && hasRebuildElements)
            {
                overrideElementsLeft++;
            }
            else if (element.IsTemplate && !hasRebuildElements)
            {
                overrideElementsLeft += 2;
            }
        }
        return overrideElementsLeft;
    }

    private void ClearDragElementsData()
    {
        overrideElementsLeft = 0;
    }

    void StartNewChapter_Seq()
    {
        float timeMult = 1;
        float delay = 0;
    }


    public GameObject[] GetCurrentStageObjects()
    {
        List<GameObject> objects = new List<GameObject>();
        // Includes any object moved under the stage through SetStageAsParent, not only the
        // template's own elements.
        foreach (PuzzleElement element in puzzleTemplateParent.GetComponentsInChildren<PuzzleElement>())
        {
            objects.Add(element.gameObject);
        }
        return objects.ToArray();
    }

    public void SetStageAsParent(GameObject obj)
    {
        // worldPositionStays keeps the object's world pose while it joins the stage hierarchy.
        obj.transform.SetParent(puzzleTemplateParent, true);
    }

    /// <summary>
    /// Set when a finish starts and never cleared here; FinishChapter_Seq and ExitChapter both
    /// check it, so neither runs once a finish is under way.
    /// </summary>
    private bool finishingChapter = false;

    private void FinishChapter_Seq()
    {
        if (!finishingChapter)
        {
            // Turning is disabled for the rest of the scene.
            stageTurnable = false;
            objectTurnsStage = false;
            finishingChapter = true;

            float timeMult = 1;
            float delay = 0;

            float rotDelay = 0;

            UI.MoveBackButtonOut();
            Debug.Log("Finishing Chapter");

            // Outside rebuild mode, stage elements jump 0.1 s apart: three elements start at 0,
            // 0.1 and 0.2 s. The final-stage elements add their own 0.1 s steps, and
            // lastOnFinalStage, set by MatchingRoutine's end-of-chapter branch, jumps after all of
            // them.
            if (draggingMode != DraggingMode.rebuild)
            {
                foreach (var element in GetCurrentStageObjects())
                {
                    if (element != null && !onFinalStage.Contains(element) && !element.Equals(lastOnFinalStage))
                    {
                        element.GetComponent<PuzzleElement>().DanceJumping(rotDelay);
                        rotDelay += 0.1f;
                    }
                }

                foreach (var element in onFinalStage)
                {
                    if (element != null)
                    {
                        element.GetComponent<PuzzleElement>().MoveToDanceLocation();
                        rotDelay += 0.1f;
                    }
                }

                lastOnFinalStage.GetComponent<PuzzleElement>().DanceJumping(rotDelay);
            }

            if (draggingMode == DraggingMode.rebuild)
                if (WK_Sounds_Scene.Instance != null)
                    WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.ChapterFinish);

            // The chapter is saved as finished before the closing animation, so leaving during it
            // keeps the result.
            LevelManager.Instance.SetCurrentAsOnceFinished(SceneManager.GetActiveScene().name);

            if (wellDoneConfetti != null)
                wellDoneConfetti.GetComponent<ParticleSystem>().Emit(1500);
            
            elementDrawer.gameObject.transform.DOMoveY(8, 0.75f * timeMult).SetEase(Ease.InBack).OnComplete(() => { elementDrawer.gameObject.SetActive(false);  ClearDraggingElements(); });
            // After the 3 s spin the shadow plane is parented to the stage so it sinks with it.
            // Stage tweens are killed, and the 1 s drop to Y -4 then loads the next chapter.
            puzzleTemplateParent.DOBlendableLocalRotateBy(new Vector3(0,-360,0), 3f, RotateMode.WorldAxisAdd).SetEase(Ease.InOutBack).OnComplete(() => {
                if(shadowPlane != null)
                    shadowPlane.transform.SetParent(puzzleTemplateParent, true);
                puzzleTemplateParent.DOKill();
                DOVirtual.DelayedCall(0.25f, () => { if (WK_Sounds_Scene.Instance != null) WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.SoftRise); });
                puzzleTemplateParent.transform.DOMoveY(-4, 1f * timeMult).SetEase(Ease.InBack).OnComplete(() => { LevelManager.Instance.AutoLoadNextChapter(SceneManager.GetActiveScene().name); }); });
        }
    }

    private void RemoveCurrentDragObject(GameObject g)
    {
        // The dragger is disabled first so the object can't be grabbed while it shrinks for 0.3 s
        // before Destroy.
        if (g.GetComponent<PuzzleElementDragger>())
            g.GetComponent<PuzzleElementDragger>().enabled = false;

        g.transform.DOKill();
        g.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            Destroy(g);
        });

    }

    private void MoveStageIn_Seq()
    {
        // Menu scenes have no stage transition.
        if (draggingMode == DraggingMode.menu)
            return;

        // A pending BeforeStageStarts achievement shows its crate instead; AchievementDone calls
        // this method again afterwards.
        if (!AchievementTime(StageAchievement.Type.BeforeStageStarts))
        {
            // The stage and shadow plane were hidden by GenerateRoutine and are shown again here.
            puzzleTemplateParent.gameObject.SetActive(true);
            shadowPlane.SetActive(true);
            puzzleTemplateParent.DOComplete();
            float timeMult = 0.8f;
            float delay = 1;

            if (draggingMode != DraggingMode.rebuild)
            {
                float shrinkDelay = 0;
                float showDelay = 0.4f;
                Vector3 archAxis = 15 * Vector3.forward;

                ResetStageTransforms();
                // From() moves the stage from X 10 to its reset position over 0.8 s (1 × 0.8), and
                // the sound plays at 0.16 s.
                puzzleTemplateParent.transform.DOMoveX(10, delay * timeMult).From().SetEase(Ease.OutBack, 0.975f);
                DOVirtual.DelayedCall(0.2f * timeMult, () => { if (WK_Sounds_Scene.Instance != null) WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.NextStage); });

                // A fixed stage spins each element in place; otherwise the whole stage turns once
                // over 2 s.
                if (!stageTurnable && draggingMode != DraggingMode.rebuild)
                    foreach (var element in GetCurrentStageObjects())
                        AppareOnStage(element, timeMult);
                else
                    puzzleTemplateParent.transform.DOBlendableRotateBy(new Vector3(0, -360, 0), 2f, RotateMode.WorldAxisAdd).SetEase(Ease.InOutQuint);
            }

            elementDrawer.DOComplete();
            // The drawer returns to its recorded Y over 0.4 s.
            elementDrawer.transform.DOLocalMoveY(elementDrawInitialLocalPos.y, 0.5f * timeMult);
        }
    }

    private void AppareOnStage(GameObject g, float _timeMult)
    {
        // Each element turns -360 degrees about world Y after a 0.75 s delay; with timeMult 0.8
        // the turn lasts 0.8 s.
        g.transform.DOBlendableRotateBy(Vector3.up * -360, 1f * _timeMult, RotateMode.WorldAxisAdd).SetDelay(0.75f).SetEase(Ease.InOutBack);
    }

    public void NextStage_Seq()
    {
        // A pending AfterStageFinished achievement shows its crate instead, and AchievementDone
        // calls this method again once it is saved.
        if (draggingMode != DraggingMode.menu && !AchievementTime(StageAchievement.Type.AfterStageFinished))
        {
            puzzleTemplateParent.DOComplete();
            float timeMult = 0.7f;
            float delay = 0;

            elementDrawer.transform.DOLocalMoveY(15, 0.5f).SetEase(Ease.InBack, 0.6f);
            // The stage slides to X -10 over 0.7 s. Its first child is then destroyed, transforms
            // and drag objects are cleared, and stack mode generates the next stage.
            puzzleTemplateParent.transform.DOMoveX(-10, 1f * timeMult).SetEase(Ease.InBack, 0.975f).OnComplete(() => {
                if (puzzleTemplateParent.GetChild(0).gameObject != null)
                    Destroy(puzzleTemplateParent.GetChild(0).gameObject);

                ResetStageTransforms();

                ClearDraggingElements();

                if (draggingMode == DraggingMode.stack)
                    StartStageGenerating(false);
            });
        }
    }

    private void ClearDraggingElements()
    {
        // Every live drag object shrinks and is destroyed, and the list is emptied even for
        // entries already gone.
        foreach (var element in currentDraggedElements)
        {
            if (element != null && element.gameObject != null)
            {
                RemoveCurrentDragObject(element.gameObject);
            }
        }
        currentDraggedElements.Clear();
    }

    #endregion

    #region Generating Stage

    private void StartStageGenerating(bool firstStage)
    {
        // Only one generation runs at a time; a new request stops the previous one.
        if (generate != null)
            StopCoroutine(generate);
        generate = StartCoroutine(GenerateRoutine(firstStage));
    }

    private Coroutine generate;

    /// <summary>
    /// The stage and shadow plane are hidden while the ruleset builds the stage. The wait lets the
    /// new objects exist for a frame before MoveStageIn_Seq shows them.
    /// </summary>
    private IEnumerator GenerateRoutine(bool firstStage)
    {
        shadowPlane.SetActive(false);
        puzzleTemplateParent.gameObject.SetActive(false);
        GenerateNewStage(firstStage);
        yield return new WaitForEndOfFrame();
        MoveStageIn_Seq();
    }

    private void GenerateNewStage(bool firstStage)
    {
        GetComponent<ChapterRuleset>().Generate(firstStage);
    }

    public void SetupStage(GameObject stage, int _elementsLeft)
    {
        // Called with the built stage. elementsLeft and stageCount come from here, so a stage that
        // never passes through this method leaves them unchanged.
        stage.transform.SetParent(puzzleTemplateParent.transform, true);
        ResetShadowCaster();
        elementsLeft = _elementsLeft;
        stageCount = ruleset.StageCount;
    }

    #endregion

    #region Achievements

    private bool lastAchievementBeforeStage;

    /// <summary>
    /// Uses the first StageAchievement under the stage. It fires only if not yet Fired() and its
    /// type matches the moment asked for. An AfterStageFinished achievement therefore lets
    /// MoveStageIn_Seq continue and makes NextStage_Seq wait for the crate. A true result tells the
    /// caller to stop.
    /// </summary>
    private bool AchievementTime(StageAchievement.Type type)
    {
        if (puzzleTemplateParent.GetComponentInChildren<StageAchievement>() != null)
        {
            // The gift is made only when the achievement is due at this moment.
            if (!puzzleTemplateParent.GetComponentInChildren<StageAchievement>().Fired() && type == puzzleTemplateParent.GetComponentInChildren<StageAchievement>().AType)
            {
                // The gift element is fetched from the factory before the crate is shown.
                GameObject content = PuzzleElementFactory.Instance.GetElement(puzzleTemplateParent.GetComponentInChildren<StageAchievement>().ElementToGift, true);
                if (type == StageAchievement.Type.BeforeStageStarts)
                {
                    if (type == puzzleTemplateParent.GetComponentInChildren<StageAchievement>().AType)
                    {
                        InitiateAchievement(true, content, AchievementDone);
                        return true;
                    }  
                }
                else if (type == StageAchievement.Type.AfterStageFinished)
                {
                    if (type == puzzleTemplateParent.GetComponentInChildren<StageAchievement>().AType)
                    {
                        InitiateAchievement(false, content, AchievementDone);

                        return true;
                    }
                }
            }
        }

        return false;

    }

    public void InitiateAchievement(bool before, GameObject content, Action doneAction)
    {
        // Running stage and drawer tweens are killed first, so the crate is not shown mid-slide.
        StopStageTweens();
        HideElementDrawer();

        // Remembered so AchievementDone resumes the sequence that was interrupted.
        lastAchievementBeforeStage = before;
        achievementCanvas.GetComponent<AchievementCanvas>().ShowCrate(before, content, doneAction);
    }

    public void AchievementDone()
    {
        // Saved before resuming. The resumed sequence calls AchievementTime again, so it proceeds
        // only if Fired() now reports true.
        puzzleTemplateParent.GetComponentInChildren<StageAchievement>().SaveAchievementDone();

        if (lastAchievementBeforeStage)
            MoveStageIn_Seq();
        else
            NextStage_Seq();
    }

    private void StopStageTweens()
    {
        elementDrawer.DOKill();
        puzzleTemplateParent.DOKill();
    }

    private void HideElementDrawer()
    {
        elementDrawer.DOKill();
        elementDrawer.transform.DOLocalMoveY(15, 0.5f).SetEase(Ease.InBack, 0.6f);
    }

    private void HideStageToBottom()
    {
        puzzleTemplateParent.transform.DOKill();
        // The stage's transform tweens are killed, then it drops to Y -10 over 0.8 s.
        puzzleTemplateParent.transform.DOMoveY(-10, 0.8f).SetEase(Ease.InQuint);
    }

    #endregion

    #region Music Set Elements

    public void OnElementPulledOff_Seq()
    {
        float timeMult = 1;
        float delay = 0;

        // Plays the pull-off sound when the scene sound player exists.
        if (WK_Sounds_Scene.Instance != null)
            WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.StarPlopp);
    }

    #endregion

    #region ConfettiController

    private void AddConfettiCannons_Seq()
    {
        float timeMult = 1;
        float delay = 0;
    }

    #endregion

    public void DragElementTouched_Seq(PuzzleElementAttachmentHelper helper)
    {
        float timeMult = 1;
        float delay = 0;

        int attacherPosition = 0;
        // The 1-based position of the touched attacher; positions above 4, or a helper
        // not found, play no sound.
        foreach (PuzzleElementAttachmentHelper attachHelper in elementDrawer.ElementAttachers)
        {
            attacherPosition++;
            // Matched by instance ID. The counter rises before the compare, so the first attacher
            // gives 1. A helper absent from a list of three ends the loop at 3 and plays Bing03.
            if (helper.gameObject.GetInstanceID() == attachHelper.gameObject.GetInstanceID())
            {
                break;
            }
        }

        switch (attacherPosition)
        {
            case 1:
                if (WK_Sounds_Scene.Instance != null)
                    WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.Bing01);
                break;

            case 2:
                if (WK_Sounds_Scene.Instance != null)
                    WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.Bing02);
                break;

            case 3:
                if (WK_Sounds_Scene.Instance != null)
                    WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.Bing03);
                break;

            case 4:
                if (WK_Sounds_Scene.Instance != null)
                    WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.Bing04);
                break;
        }

        
    }

    /// <summary>
    /// none shows the first set without dragging, stack and rebuild are the two play modes, and
    /// menu fills the drawer of the selection scene.
    /// </summary>
    public enum DraggingMode { none, stack, rebuild, menu }

    public void ExitChapter()
    {
        // Ignored once a chapter finish has started. The sequence matches the tail of
        // FinishChapter_Seq without the spin, then returns to level selection.
        if (!finishingChapter)
        {
            float timeMult = 1;
            float delay = 0;

            elementDrawer.gameObject.transform.DOMoveY(8, 0.75f * timeMult).SetEase(Ease.InBack).OnComplete(() => { elementDrawer.gameObject.SetActive(false); ;});
            if (shadowPlane != null)
                shadowPlane.transform.SetParent(puzzleTemplateParent, true);
            ClearDraggingElements();
            puzzleTemplateParent.DOKill();
            DOVirtual.DelayedCall(0.25f, () => { if (WK_Sounds_Scene.Instance != null) WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.SoftRise); });
            puzzleTemplateParent.transform.DOMoveY(-4, 1f * timeMult).SetEase(Ease.InBack).OnComplete(() => { LevelManager.Instance.BackToLevelSelection(); });
        }
    }

    private void ResetStageTransforms()
    {
        // Puts the stage at the world origin with no rotation and unit scale; the X slide in
        // MoveStageIn_Seq comes to rest at this origin.
        puzzleTemplateParent.transform.position = Vector3.zero;
        puzzleTemplateParent.transform.rotation = Quaternion.Euler(Vector3.zero);
        puzzleTemplateParent.transform.localScale = Vector3.one;
    }
    
    #region Rebuild Stages

    #region Element Drawer Setup
    private void GetMiniStageData()
    {
        // Reads the first RebuildStage under the stage and sets up mini stage 0 at once.
        miniStageInfos = puzzleTemplateParent.GetComponentInChildren<RebuildStage>().GetMiniStageData();
        allMiniStagesCount = miniStageInfos.Length;
        SetupCurrentMiniStageData(0); 
    }

    private void SetupCurrentMiniStageData(int index)
    {
        // The solve count equals the number of rebuild objects in the mini stage; the index must
        // lie within miniStageInfos.
        currentMiniSolveCount = miniStageInfos[index].rebuildObjects.Length;
        currentRebuildObjects = miniStageInfos[index].rebuildObjects;
        foreach (GameObject g in currentRebuildObjects)
        {
            g.SetActive(true);
            // Each iteration captures its own object, so every delayed call starts the indicator
            // on the object it was made for.
            DOVirtual.DelayedCall(0.01f, () => { g.GetComponent<PuzzleElement>().StartRebuildIndicatorAnimation(); });
        }
        // Setups, scales and rotations of this mini stage are handed to the drawer together.
        elementDrawer.SetDrawerElements(miniStageInfos[index].dragElementSetups, miniStageInfos[index].dragElementScalings, miniStageInfos[index].dragElementRotations);
    }


    #endregion

    #region Element Drawer Animation

    public void NextMiniStage_Seq()
    {
        HideElementDrawerRebuild();
    }

    private void HideElementDrawerRebuild()
    {
        // The drawer rises to local Y 15 over 0.25 s. Only then is the next mini stage set up,
        // with clicks at 0.25, 0.53 and 0.68 s after that.
        elementDrawer.transform.DOLocalMoveY(15, 0.25f).SetEase(Ease.InBack, 0.3f).OnComplete(() =>
        {
            SetupCurrentMiniStageData(currentMiniStageIndex);

            DOVirtual.DelayedCall(0.25f, () => { if (WK_Sounds_Scene.Instance != null) WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.Click); });
            DOVirtual.DelayedCall(0.25f + 0.28f, () => { if (WK_Sounds_Scene.Instance != null) WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.Click); });
            DOVirtual.DelayedCall(0.25f + 0.43f, () => { if (WK_Sounds_Scene.Instance != null) WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.Click); });

            foreach (GameObject g in currentRebuildObjects)
            {
                // From() starts each object 5 units out along its local direction: local (0, 0, 2)
                // starts at (0, 0, 5) and bounces back. An object at the local origin does not
                // move.
                g.transform.DOLocalMove(g.transform.localPosition.normalized * 5, 0.7f).From().SetEase(Ease.OutBounce);
            }
            ShowNextRebuildElements();

        });
    }

    private void ShowNextRebuildElements()
    {
        float timeMult = 1 * 0.75f;
        float delay = 0;
        float shrinkDelay = 0.5f;

        // Drawer tweens are completed and leftover drag objects removed before the drawer slides
        // back over 0.375 s (0.5 × 0.75).
        elementDrawer.DOComplete();
        ClearDraggingElements();
        elementDrawer.transform.DOLocalMoveY(elementDrawInitialLocalPos.y, 0.5f * timeMult);
    }

    #endregion

    #endregion

    /// <summary>
    /// Serialized per-set data. Start uses the template prefab, and menu mode also uses
    /// elementsToSpawn.
    /// </summary>
    [Serializable]
    private class PuzzleSet
    {
        public bool excludeThisSet;
        public GameObject puzzleTemplatePrefab;
        public int winConditionCount;
        [SerializeField]
        public List<PuzzleElementSetup> elementsToSpawn;
        public bool autoBuildDragElements = true;
    }

    /// <summary>
    /// Serialized description of one mini stage, read by SetupCurrentMiniStageData.
    /// </summary>
    [Serializable]
    public class MinistageInfo
    {
        public int miniStageindex;
        public GameObject[] rebuildObjects;
        public PuzzleElementSetup[] dragElementSetups;
        public Vector3[] dragElementScalings;
        public Quaternion[] dragElementRotations;
    }
}

/*
 * Builds, caches and switches the chapter selection buttons for four chapter groups (forms,
 * colors, numbers, rebuild), using progress saved in PlayerPrefs. Awake registers every chapter's
 * name, stage count and lock flag with LevelManager. Start runs a coroutine that instantiates one
 * group of buttons per frame and stores each group in its own cached array. After that,
 * LoadChapterButtons only swaps which cached array is active, tracked by currentType and
 * currentChapterButtons. Purchase events from IAPController unlock cached buttons, and the reset
 * helpers delete saved keys and destroy all cached buttons so the groups can be built again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ChapterLoadManager : MonoBehaviour
{
    /// <summary>
    /// Per-chapter settings. name is also the prefix of every PlayerPrefs key for the chapter, and
    /// stagesCount is the divisor for its progress.
    /// </summary>
    [System.Serializable] public struct Chapters
    {
        public string name;
        public Sprite logoSprite;
        public bool fullVersionOnly;
        public int difficulty;
        public int stagesCount;
    }

    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged but still catalogue
    /// the chapters.
    /// </summary>
    public static ChapterLoadManager Instance;

    /// <summary>
    /// The order forms, colors, numbers, rebuild, and the order within each list, defines the
    /// global chapter order sent to LevelManager.
    /// </summary>
    [HideInInspector] public List<Chapters> forms = new List<Chapters>();
    [HideInInspector] public List<Chapters> colors = new List<Chapters>();
    [HideInInspector] public List<Chapters> numbers = new List<Chapters>();
    [HideInInspector] public List<Chapters> rebuild = new List<Chapters>();

    [SerializeField] GameObject gridElementsParent = null;
    [SerializeField] GameObject chapterButtonPrefab = null;
    /// <summary>
    /// The group that currentChapterButtons belongs to; none means nothing is loaded. Both loaders
    /// do nothing when asked for the type that is already current.
    /// </summary>
    ChapterButtonsType currentType = ChapterButtonsType.none;

    /// <summary>
    /// Null until their group is built, and null again after ClearChapterContentLists.
    /// </summary>
    GameObject[] cachedCBSForms;
    GameObject[] cachedCBSColors;
    GameObject[] cachedCBSNumbers;
    GameObject[] cachedCBSRebuild;

    GameObject[] currentChapterButtons;

    /// <summary>
    /// Set on quit so OnDestroy does not touch IAPController.Instance during shutdown.
    /// </summary>
    bool applicationQuitting = false;

    private void Awake()
    {
        if(Instance == null) { Instance = this; }
        // Runs in Awake so LevelManager has the chapter order before any Start runs. It needs
        // LevelManager.Instance to exist already.
        CatalogueAllChapters();
    }

    private void Start()
    {
        // Building is spread over frames. IAPController.Instance must be set by the time Start
        // runs.
        StartCoroutine(CacheAllButtons());
        IAPController.Instance.OnPurchaseOrRestoreSucceeded += UnlockChapterButtons;
    }

    private void OnApplicationQuit() { applicationQuitting = true; }
    private void OnDestroy()
    {
        if (applicationQuitting) { return; }
        IAPController.Instance.OnPurchaseOrRestoreSucceeded -= UnlockChapterButtons;
    }
    /// <summary>
    /// The logic version unlocks forms, colors and numbers, the recreation version unlocks rebuild,
    /// and the full version unlocks all four. Groups not yet cached are skipped.
    /// </summary>
    void UnlockChapterButtons()
    {
        List<GameObject> chapterButtons = new List<GameObject>();
        if (cachedCBSForms != null && (IAPController.Instance.IsLogicVersionPurchased() || IAPController.Instance.IsFullVersionPurchased())) 
        { chapterButtons.AddRange(cachedCBSForms); }
        if (cachedCBSColors != null && (IAPController.Instance.IsLogicVersionPurchased() || IAPController.Instance.IsFullVersionPurchased())) 
        { chapterButtons.AddRange(cachedCBSColors); }
        if (cachedCBSNumbers != null && (IAPController.Instance.IsLogicVersionPurchased() || IAPController.Instance.IsFullVersionPurchased())) 
        { chapterButtons.AddRange(cachedCBSNumbers); }
        if (cachedCBSRebuild != null && (IAPController.Instance.IsRecreationVersionPurchased() || IAPController.Instance.IsFullVersionPurchased())) 
        { chapterButtons.AddRange(cachedCBSRebuild); }
        foreach (GameObject cb in chapterButtons) { cb.GetComponent<ChapterContent>().UnlockButton(); }
    }

    void CatalogueAllChapters()
    {
        List<string> allchaptersinorder = new List<string>();
        List<int> stagecounts = new List<int>();
        // Same concatenation order as the reset loop below, so indices match across the two.
        foreach (Chapters _ch in forms.Concat(colors).Concat(numbers).Concat(rebuild))
        {
            allchaptersinorder.Add(_ch.name);
            stagecounts.Add(_ch.stagesCount);
            if (_ch.fullVersionOnly)
            {
                LevelManager.Instance.AddLockedChapter(_ch.name);
            }
        }
        // Parallel arrays: MaxStageCounts[i] is the stage count of AllChaptersInOrder[i].
        LevelManager.Instance.AllChaptersInOrder = allchaptersinorder.ToArray();
        LevelManager.Instance.MaxStageCounts = stagecounts.ToArray();
    }

    IEnumerator CacheAllButtons()
    {
        // Each WaitForEndOfFrame yields once, so each group is instantiated in its own frame.
        LoadInBackground(ChapterButtonsType.forms);
        yield return new WaitForEndOfFrame();
        LoadInBackground(ChapterButtonsType.colors);
        yield return new WaitForEndOfFrame();
        LoadInBackground(ChapterButtonsType.numbers);
        yield return new WaitForEndOfFrame();
        LoadInBackground(ChapterButtonsType.rebuild);
        yield return new WaitForEndOfFrame();
        // currentType is rebuild at this point, so this call is not skipped and shows the forms
        // cache. The hide that follows leaves currentType as forms with its buttons inactive.
        LoadChapterButtons(ChapterButtonsType.forms);
        yield return new WaitForEndOfFrame();
        HideCurrentChapterButtons();
    }

    /// <summary>
    /// Creates fresh button instances for a group and stores them as that group's cache, whether or
    /// not a cache for it already exists.
    /// </summary>
    void LoadInBackground(ChapterButtonsType _selectedType)
    {
        if (currentType != _selectedType) // to avoid building chapters which are already cached
        {
            currentType = _selectedType;
            HideCurrentChapterButtons();
            // The empty default means an unmatched type such as none produces an empty, non-null
            // button array.
            Chapters[] selectedArray = new Chapters[0];
            List<GameObject> chapterButtons = new List<GameObject>();
            switch (_selectedType)
            {
                case ChapterButtonsType.forms:
                    selectedArray = forms.ToArray();
                    break;
                case ChapterButtonsType.colors:
                    selectedArray = colors.ToArray();
                    break;
                case ChapterButtonsType.numbers:
                    selectedArray = numbers.ToArray();
                    break;
                case ChapterButtonsType.rebuild:
                    selectedArray = rebuild.ToArray();
                    break;
            }
            foreach (Chapters _chapter in selectedArray) // create game objects with content
            {
                // All saved state is read before instantiation so the button gets its content in a
                // single SetChapterContent call.
                int currentStage = GetCurrentStage(_chapter.name);
                float currentProgress = CurrentProgress(_chapter.name, _chapter.stagesCount);
                bool chapterFinished = ChapterFinished(_chapter.name, _chapter.stagesCount);
                bool paid = Paid(_chapter.name, _chapter.fullVersionOnly);
                bool onceFinished = OnceFinished(_chapter.name);
                GameObject buttonChapter = Instantiate(chapterButtonPrefab, gridElementsParent.transform);
                buttonChapter.name = _chapter.name + "_Button";
                buttonChapter.GetComponent<ChapterContent>().SetChapterContent(_chapter.name, currentProgress, paid,
                    chapterFinished, _chapter.logoSprite, currentStage, onceFinished, _chapter.difficulty);
                chapterButtons.Add(buttonChapter);
            }
            currentChapterButtons = chapterButtons.ToArray();
            CacheCurrentButtons(_selectedType);
        }
    }

    /// <summary>
    /// Does not build anything. The cache for the requested group must already exist, because a
    /// null cache would be passed on to ShowCurrentChapterButtons.
    /// </summary>
    public void LoadChapterButtons(ChapterButtonsType _selectedType) // shows cached list of buttons
    {
        if (currentType != _selectedType) // to avoid building chapters which are already cached
        {
            currentType = _selectedType;
            LoadExistingArray(_selectedType);
            // Expects the ScrollRect on the parent of the grid container.
            ScrollRect scr = gridElementsParent.transform.parent.GetComponent<ScrollRect>();
            // A vertical normalized position of 1 is the top, so this scrolls the new list to just
            // below the top.
            scr.verticalNormalizedPosition = 0.999f;
        }
    }
    void LoadExistingArray(ChapterButtonsType _type)
    {
        HideCurrentChapterButtons();
        switch (_type)
        {
            case ChapterButtonsType.forms:
                currentChapterButtons = cachedCBSForms;
                break;
            case ChapterButtonsType.colors:
                currentChapterButtons = cachedCBSColors;
                break;
            case ChapterButtonsType.numbers:
                currentChapterButtons = cachedCBSNumbers;
                break;
            case ChapterButtonsType.rebuild:
                currentChapterButtons = cachedCBSRebuild;
                break;
        }
        ShowCurrentChapterButtons();
    }

    /// <summary>
    /// Unlike the hide method, this needs currentChapterButtons to be non-null.
    /// </summary>
    public void ShowCurrentChapterButtons() // Show currently built buttons
    {
        foreach(GameObject _btn in currentChapterButtons) 
        { 
            _btn.SetActive(true);
            _btn.GetComponent<ChapterContent>().AppearSmoothly();
        }
    }
    void HideCurrentChapterButtons() // Hide currently built buttons
    {
        if (currentChapterButtons != null)
        {
            foreach (GameObject _btn in currentChapterButtons) 
            { 
                _btn.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Starts only the fade-out and leaves the buttons active.
    /// </summary>
    public void DisappearAllSmoothly()
    {
        foreach (GameObject _btn in currentChapterButtons)
        {
            _btn.GetComponent<ChapterContent>().DisAppearSmoothly();
        }
    }

    /// <summary>
    /// True only when the group's cache is non-null and non-empty. none and any unmatched type
    /// return false.
    /// </summary>
    bool ListExists(ChapterButtonsType _type) // check if child list is already cached
    { 
        switch (_type)
        {
            case ChapterButtonsType.forms:
                if (cachedCBSForms != null && cachedCBSForms.Length > 0) { return true; } else { return false; }
            case ChapterButtonsType.colors:
                if (cachedCBSColors != null && cachedCBSColors.Length > 0) { return true; } else { return false; }
            case ChapterButtonsType.numbers:
                if (cachedCBSNumbers != null && cachedCBSNumbers.Length > 0) { return true; } else { return false; }
            case ChapterButtonsType.rebuild:
                if (cachedCBSRebuild != null && cachedCBSRebuild.Length > 0) { return true; } else { return false; }
            default:
                return false;
        }
    }
    /// <summary>
    /// Stores the same array reference, so the cache and currentChapterButtons point to one array
    /// until one of them is reassigned.
    /// </summary>
    void CacheCurrentButtons(ChapterButtonsType _type)
    {
        switch (_type)
        {
            case ChapterButtonsType.forms:
                cachedCBSForms = currentChapterButtons;
                break;
            case ChapterButtonsType.colors:
                cachedCBSColors = currentChapterButtons;
                break;
            case ChapterButtonsType.numbers:
                cachedCBSNumbers = currentChapterButtons;
                break;
            case ChapterButtonsType.rebuild:
                cachedCBSRebuild = currentChapterButtons;
                break;
        }
    }

    // FOR RESET BUTTON

    public void DeleteAllPlayerPrefsLevelKeys() 
    { 
        // Removes the stage, unlocked and once-finished keys of every chapter in all four groups.
        foreach (Chapters _ch in forms.Concat(colors).Concat(numbers).Concat(rebuild)) 
        { 
            PlayerPrefs.DeleteKey(_ch.name + "_currentStage");
            PlayerPrefs.DeleteKey(_ch.name + "_unlocked");
            PlayerPrefs.DeleteKey(_ch.name + "_onceFinished");
        }
        PlayerPrefs.DeleteKey("_lastChapterForms");
        PlayerPrefs.DeleteKey("_lastChapterColors");
        PlayerPrefs.DeleteKey("_lastChapterNumbers");
        PlayerPrefs.DeleteKey("_lastChapterRebuild");
        PlayerPrefs.DeleteKey("_unlockedShapes");
        Debug.LogWarning("All Custom Keys Deleted");
    }
    public void ClearChapterContentLists()
    {
        List<GameObject> allbuttons = new List<GameObject>();
        // Starting with colors means the forms call is not skipped when forms is the current type.
        // These calls and the concatenation below need all four caches to be built.
        LoadChapterButtons(ChapterButtonsType.colors);
        LoadChapterButtons(ChapterButtonsType.forms);
        LoadChapterButtons(ChapterButtonsType.numbers);
        LoadChapterButtons(ChapterButtonsType.rebuild);

        // currentChapterButtons is the rebuild cache at this point, so some buttons appear twice
        // in the list.
        foreach (GameObject _btn in cachedCBSForms.Concat(cachedCBSColors).Concat(cachedCBSNumbers).Concat(cachedCBSRebuild).Concat(currentChapterButtons))
        {
            if (_btn != null) { allbuttons.Add(_btn); }
        }

        for (int i = 0; i < allbuttons.Count; i++)
        {
            if (allbuttons[i] != null) { Destroy(allbuttons[i]); }
        }

        cachedCBSForms = null;
        cachedCBSColors = null;
        cachedCBSNumbers = null;
        cachedCBSRebuild = null;
        currentChapterButtons = null;
        // Going back to none lets the next LoadInBackground of any type build again.
        currentType = ChapterButtonsType.none;
        Debug.LogWarning("All Cached Chapter Content Deleted");
    }

    // CHAPTER NAMES

    public string LastChapterForms() { return forms[forms.Count - 1].name; }
    /// <summary>
    /// The last entry of each list. These throw if the list is empty.
    /// </summary>
    public string LastChapterColors() { return colors[colors.Count - 1].name; }
    public string LastChapterNumbers() { return numbers[numbers.Count - 1].name; }
    public string LastChapterRebuild() { return rebuild[rebuild.Count - 1].name; }

    /// <summary>
    /// The first entry of each list. These also throw on an empty list.
    /// </summary>
    public string FirstChapterForms() { return forms[0].name; }
    public string FirstChapterColors() { return colors[0].name; }
    public string FirstChapterNumbers() { return numbers[0].name; }
    public string FirstChapterRebuild() { return rebuild[0].name; }

    // GETTERS FOR CHAPTER CONTENT

    int GetCurrentStage(string _chapterName) { return PlayerPrefs.GetInt(_chapterName + "_currentStage"); }
    /// <summary>
    /// Float ratio: stage 3 of 12 gives 0.25. A stage count of 0 gives infinity, or NaN when the
    /// stage is also 0.
    /// </summary>
    float CurrentProgress(string _chapterName, int _stagesCount)
    {
        int currentstage = PlayerPrefs.GetInt(_chapterName + "_currentStage");
        return (float)currentstage / (float)_stagesCount;
    }
    bool OnceFinished(string _chapterName)
    {
        // A missing key reads as 0, so an unseen chapter is not once-finished.
        int of = PlayerPrefs.GetInt(_chapterName + "_onceFinished");
        if (of == 1) { return true; } else { return false; }
    }
    bool ChapterFinished(string _chapterName, int _stageCount)
    {
        int finished = PlayerPrefs.GetInt(_chapterName + "_currentStage");
        // Integer division: stage 11 of 12 gives 0 (not finished) and 12 of 12 gives 1 (finished).
        // Max turns a count of 0 into 1, so any stage from 1 up counts as finished.
        if ( (finished / Mathf.Max(_stageCount, 1)) >= 1) { return true; } else { return false; }
    }
    bool Paid(string _chapterName, bool fullVersionOnly)
    {
        // Chapters that are not full-version-only always count as paid. Otherwise the full
        // purchase or a "_paid" value of 1 is needed.
        if(!fullVersionOnly || IAPController.Instance.IsFullVersionPurchased()) { return true; } // if full version purchase unlock all
        int paid = PlayerPrefs.GetInt(_chapterName + "_paid");
        if (paid == 1) { return true; } else { return false; }
    }
    public void ResetCurrentChapter(string _chapterName)
    {
        // Writes 0 rather than deleting the key, which reads the same through GetInt.
        PlayerPrefs.SetInt(_chapterName + "_currentStage", 0);
    }

    /// <summary>
    /// value is the chapter's stage count. Through CurrentProgress, a count of 0 with stage 0 gives
    /// NaN and returns false, while a count of 0 with any later stage gives infinity and returns
    /// true.
    /// </summary>
    public bool ReachedLastStage(string _chaptername, int value)
    {
        if(CurrentProgress(_chaptername, value) >= 1.0f)
        {
            return true;
        }
        return false;
    }
}

using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;
using SOLLETIX.MoreApps;
using System;
using System.Collections.Generic;
using SOLLETIX.ShowRoom;
using SOLLETIX.MagicTangram;

/// <summary>
/// Singleton through WonderSingleton; AwakeSingleton and OnDestroy are the base class hooks, and
/// other code reaches this object as MenuManager.Instance.
/// </summary>
public class MenuManager : WonderSingleton<MenuManager>
{
    /// <summary>
    /// PlayerPrefs key for the first-launch flag; a missing key reads as true, so a fresh install
    /// counts as a first launch.
    /// </summary>
    private const string FirstTimeLaunch = "FirstTimeLaunch";

    /// <summary>
    /// Hint timing: after StartHintsRoutine the first wait is timeBeforeShowHints, then each
    /// further hint waits a random time between the min and max interval below.
    /// </summary>
    [SerializeField]
    private float timeBeforeShowHints;
    [SerializeField]
    private float minHintIntervalTime;
    [SerializeField]
    private float maxHintIntervalTime;

    [Header("Hot Items")]
    public PaywallManager paywall;
    public GameObject adWall;
    public GameObject unlockHint;
    public GameObject buyGameScreen;

    [Header("Title Items")]
    public GameObject title;
    /// <summary>
    /// Slides up from y -6 when the title appears and back down when it leaves; its finished tween
    /// starts the idle routines.
    /// </summary>
    public GameObject playButton_InvisibleUI;
    public MoreAppsButtonController moreAppsButton;
    public WK_HelpButton forParentsButton;
    public GameObject shadowPlane;

    [Header("Playbutton Items")]
    public GameObject playScreenParent;
    /// <summary>
    /// Not serialized: CachePuzzleObjects takes the PuzzleElement found under stageParent;
    /// PlayButton exposes it read-only.
    /// </summary>
    GameObject playButton;
    public GameObject backToStartScreen;
    public GameObject buyFullVersion;
    public GameObject toParentGate;
    /// <summary>
    /// Both taken from PuzzleSceneManager in CachePuzzleObjects and started inactive; each gets
    /// InitialObjectVals so ResetTransforms can restore its starting pose.
    /// </summary>
    GameObject stageParent;
    GameObject dragParent;
    /// <summary>
    /// Filled by RegisterMe; the number in each name matches the pos value 0 to 3 used by the hint
    /// slots, one lower than the number.
    /// </summary>
    GameObject dragObject_01, dragObject_02, dragObject_03, dragObject_04;
    /// <summary>
    /// Play-button sprites chosen in AutoLoadLastChapter, one per chapter type in the same order as
    /// the drag objects.
    /// </summary>
    public Sprite doSprite_01, doSprite_02, doSprite_03, doSprite_04;

    [SerializeField]
    private GameObject hintTemplate;
    /// <summary>
    /// Hints that are still alive; ClearHintAtPosition removes single entries and ResetHintSystem
    /// destroys and clears them all.
    /// </summary>
    private List<GameObject> currentHintObjects = new List<GameObject>();
    /// <summary>
    /// Set by Start/StopHintsRoutine, but every hint attempt overwrites it with the result of
    /// InteractionGate.
    /// </summary>
    private bool hintsActive;

    private Coroutine hintsCountdown;

    /// <summary>
    /// One hint slot: pos is the drag-object index, free tells whether a hint is currently running
    /// from that object.
    /// </summary>
    public struct PosCheck
    {
        public int pos;
        public bool free;
        public PosCheck(int _pos, bool _free)
        {
            pos = _pos;
            free = _free;
        }
    }
    /// <summary>
    /// Four slots, one per drag object, so at most four hints exist at once; shuffling reorders the
    /// array but the pos values stay 0 to 3.
    /// </summary>
    PosCheck[] posChecks = new PosCheck[]{
        new PosCheck(0, true),
        new PosCheck(1, true),
        new PosCheck(2, true),
        new PosCheck(3, true)
    };

    [Header("Parentgate Items")]
    public GameObject parentGateParent;
    public GameObject chapterButtons;
    public GameObject backToPlayButton;
    public GameObject gametypeButtons;
    public GameObject windowTopBar;
    public GameObject windowTopBarWhite;
    public GameObject scrollBar;
    public GameObject maskBG;
    /// <summary>
    /// Set in OnApplicationQuit; OnDestroy then skips its unsubscriptions.
    /// </summary>
    bool applicationQuitting;
    /// <summary>
    /// Non-null while the buy screen, paywall, ad wall or unlock hint is open; InteractionGate
    /// returns false as long as it is set.
    /// </summary>
    GameObject currentPrivilegeElement;

    /// <summary>
    /// Handle of ClearlastDelayButton, kept so a new SetLastDelayButton can restart the one-second
    /// timer.
    /// </summary>
    Coroutine clearLast;
    /// <summary>
    /// Handle of the running ToFloatValue, so a fold-in can stop a fold-out still in progress and
    /// the reverse.
    /// </summary>
    Coroutine spacingValsParent;

    enum ScreenType { Title, Play, Parent };
    /// <summary>
    /// Written by ToTitleScreen, ToPlayScreen and ToParentGate only; the From* methods leave it
    /// alone. HandleAndroidBackButton picks its action from it.
    /// </summary>
    ScreenType currentActiveScreen;

    public delegate void StartGameDelegate();
    /// <summary>
    /// Called by ToGame once the stage has dropped out; AutoLoadLastChapter adds the handlers with
    /// +=.
    /// </summary>
    public StartGameDelegate StartGame;

    // Ein & Ausblend XYZ Werte
    float waitUntilStart_PB = 1f;
    /// <summary>
    /// Play-button idle: first move after waitUntilStart_PB (1 s), then one every 1.5 to 2.5 s.
    /// </summary>
    float waitInBetweenMin_PB = 1.5f;
    float waitInBetweenMax_PB = 2.5f;
    /// <summary>
    /// Title idle: one letter animates every 0.2 to 0.5 s.
    /// </summary>
    float waitInBetweenMin_T = 0.2f;
    float waitInBetweenMax_T = 0.5f;

    Coroutine playButtonIdle;
    Coroutine titleIdle;

    /// <summary>
    /// Has no initializer, so the title idle starts its first wait at 0 s unless something assigns
    /// it.
    /// </summary>
    float waitUntilStart_T;
    // saftgriff titleletters
    GameObject[] allLetters;
    /// <summary>
    /// Position in allLetters; GetLetter advances it and reshuffles on wrap.
    /// </summary>
    int letterIndex;

    // custom consts
    float spriteParentNewYPos = -0.01f;
    /// <summary>
    /// Scale and y offset passed to SetChapterSprites for each registered drag object.
    /// </summary>
    float spriteScale = 0.3f;

    /// <summary>
    /// Range of the gametype buttons' HorizontalLayoutGroup spacing: spacingMin is folded in,
    /// spacingMax is folded out. The speeds are per-second lerp factors used by ToFloatValue.
    /// </summary>
    float spacingMin = -170f;
    float spacingMax = 46f;
    float foldInSpeed = 8f;
    private float foldOutSpeed = 4f;

    /// <summary>
    /// Counts calls to the one-argument RegisterMe; values 1 to 4 pick forms, colors, numbers and
    /// rebuild in that order.
    /// </summary>
    int d_index; // for dragselection chapterbuttons

    public GameObject PlayButton
    {
        get
        {
            return playButton;
        }
    }

    /// <summary>
    /// True until the first ToTitleScreen ends; reads and writes go through PlayerPrefsX under
    /// FirstTimeLaunch.
    /// </summary>
    private bool IsLaunchedTheFirstTime
    {
        get
        {
            return PlayerPrefsX.GetBool(FirstTimeLaunch, true);
        }
        set
        {
            PlayerPrefsX.SetBool(FirstTimeLaunch, value);
        }
    }

    protected override void AwakeSingleton()
    {
        // Loads the language in the singleton's awake step, before Start reads localized texts
        // such as the buy-button label.
        TextLocalization.LoadLanguage(WK_Helper.Instance.GetLanguage());
    }

    // Use this for initialization
    void Start()
    {
        // Basic Setup
        CachePuzzleObjects();

        // Blur Behaviour
        WKParentalGate.onShow += EnabledBlur;
        // Parental gate and paywall visibility events are routed to the blur handlers.
        WKParentalGate.onHide += DisableBlur;

        PaywallManager.Instance.OnShow += EnabledBlur;
        PaywallManager.Instance.OnHide += DisableBlur;

        // The more-apps content loads 4 s after start on first launch and 1 s after start
        // otherwise; the false argument leaves the delayed call on scaled time.
        if (IsLaunchedTheFirstTime)
            DOVirtual.DelayedCall(4f, moreAppsButton.Load, false);
        else
            DOVirtual.DelayedCall(1f, moreAppsButton.Load, false);

        // Label comes from the localization key, so the language must already be loaded by
        // AwakeSingleton.
        buyFullVersion.GetComponentInChildren<Text>().text = TextLocalization.GetText("iap.button.unlock");
        // A successful purchase or restore hides the buy button at once through DisableBuyButton.
        IAPController.Instance.OnPurchaseOrRestoreSucceeded += DisableBuyButton;

        // Hidden here so the title or play screen can reactivate it together with stageParent and
        // slide both in.
        shadowPlane.SetActive(false);

        // The flag is reset before use, so only the first Start after a game returns to the play
        // screen; later starts show the title.
        if (LevelManager.Instance.ComingFromGame)
        {
            LevelManager.Instance.ComingFromGame = false;
            StartWithPlayScreen();
        }
        else
        {
            StartWithTitleScreen();
        }
    }

    private void StartWithTitleScreen()
    {
        StartCoroutine(StartWithTitleScreenRoutine());
    }

    private IEnumerator StartWithTitleScreenRoutine()
    {
        // Puts the play button into its title look first; the transition then runs after the end
        // of the frame.
        playButton.GetComponent<RebuildElementStartPlaying>().SetTitleButton();

        yield return new WaitForEndOfFrame();

        ToTitleScreen();
        // Chapter-finish sound one second into the title; the sound singleton is null-checked
        // because it may not exist in this scene.
        DOVirtual.DelayedCall(1f, () => {
            if (WK_Sounds_Scene.Instance != null)
            {
                WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.ChapterFinish);
            }
        });
    }

    private void StartWithPlayScreen()
    {
        // The paywall may open at scene start, but this path does not set currentPrivilegeElement
        // the way OpenPaywall does, so InteractionGate stays open while it shows.
        if (LevelManager.Instance.showPaywallAtSceneStart && IAPController.Instance.IsInitialized())
            paywall.Show(PuzzlePurchases.fullversionSale, new PaywallViewSetup.ViewSetupVO());

        StartCoroutine(StartWithPlayScreenRoutine());
    }

    private IEnumerator StartWithPlayScreenRoutine()
    {
        // Same pattern as the title start: set the button look, wait for the end of the frame,
        // then play the sound and run ToPlayScreen.
        playButton.GetComponent<RebuildElementStartPlaying>().SetPlayButton();

        yield return new WaitForEndOfFrame();

        if (WK_Sounds_Menu.Instance != null)
            WK_Sounds_Menu.Instance.Play(WK_Sounds_Menu.Menu.ToPlayButton);

        ToPlayScreen();
    }

    void StartHintsRoutine()
    {
        // Any previous countdown is stopped first, so only one hint loop runs even if the play
        // screen is entered twice.
        if (hintsCountdown != null)
            StopCoroutine(hintsCountdown);

        hintsActive = true;

        hintsCountdown = StartCoroutine(InitializeCountdown_Routine());
    }

    void StopHintsRoutine()
    {
        if (hintsCountdown != null)
            StopCoroutine(hintsCountdown);

        hintsActive = false;
    }

    /// <summary>
    /// Waits timeBeforeShowHints once, then loops until stopped. Example: with timeBeforeShowHints
    /// 3 and intervals 2 to 5, the first hint comes 5 to 8 s after the play screen opens.
    /// </summary>
    private IEnumerator InitializeCountdown_Routine()
    {
        yield return new WaitForSeconds(timeBeforeShowHints);

        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(minHintIntervalTime, maxHintIntervalTime));

            CreateAndStartNewHintObject();
        }
    }

    public void CreateAndStartNewHintObject()
    {
        // While an overlay is open this attempt creates nothing, but the countdown keeps running
        // and tries again after the next interval.
        hintsActive = InteractionGate();

        if (hintsActive)
        {
            // All four drag objects are read here, so each must have been registered before a hint
            // is attempted.
            Transform[] dragObjects = { dragObject_01.transform, dragObject_02.transform, dragObject_03.transform, dragObject_04.transform };

            // The first free slot found depends on the order after shuffling, which varies which
            // object a hint starts from; if all four are taken, no hint is made.
            posChecks.Shuffle();

            for (int checker = 0; checker < posChecks.Length; checker++)
            {
                if (posChecks[checker].free)
                {
                    posChecks[checker].free = false;

                    // The target is the play button's position sent through the same orthographic
                    // camera and back, then moved one unit lower in z; the start takes that z too,
                    // so the hint travels in a single plane.
                    Vector3 targetWorldPos = PuzzleSceneManager.Instance.OrthoCam.ScreenToWorldPoint(PuzzleSceneManager.Instance.OrthoCam.WorldToScreenPoint(playButton.transform.position));
                    targetWorldPos.z -= 1f;

                    Vector3 startWorldPos = dragObjects[posChecks[checker].pos].position;
                    startWorldPos.z = targetWorldPos.z;

                    GameObject hintObject = Instantiate(hintTemplate, startWorldPos, Quaternion.identity);
                    // Parented to the play screen with its world position kept, placed as the last
                    // sibling.
                    hintObject.transform.SetParent(playScreenParent.transform, true);
                    hintObject.transform.SetAsLastSibling();

                    // The slot's pos is handed to the hint; ClearHintAtPosition needs that same
                    // value to free the slot again.
                    hintObject.GetComponent<TouchHint>().InitSequence(posChecks[checker].pos, targetWorldPos);

                    currentHintObjects.Add(hintObject);

                    // Only one hint is made per call, even when more slots are free.
                    return;
                }
            }
        }
    }

    public void ClearHintAtPosition(GameObject hintObject, int pos)
    {
        // pos is the drag-object index stored in the struct, not an array index. After a shuffle
        // these differ, so the slot holding that index is found by scanning.
        posChecks[Array.FindIndex(posChecks, check => check.pos == pos)].free = true;
        // The hint is only dropped from the list here; destroying the object is left to the
        // caller.
        currentHintObjects.Remove(hintObject);
    }

    private void ResetHintSystem()
    {
        // Walks backwards and skips entries that already compare equal to null, so hints destroyed
        // earlier are passed over.
        for (int i = currentHintObjects.Count - 1; i >= 0; i--)
        {
            if (currentHintObjects[i] != null)
                currentHintObjects[i].GetComponent<TouchHint>().DestroyMe();
        }

        // The list is emptied even if DestroyMe did not remove entries itself.
        currentHintObjects.Clear();

        StopHintsRoutine();

        // Runs after the hint loop has stopped, so no new hint can take a slot between the reset
        // and the next StartHintsRoutine.
        ResetPosChecks();
    }

    public void ResetPosChecks()
    {
        // A fresh array, not a flag reset, so the pos order also returns to 0, 1, 2, 3.
        posChecks = new PosCheck[]{
        new PosCheck(0, true),
        new PosCheck(1, true),
        new PosCheck(2, true),
        new PosCheck(3, true)
        };
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // During shutdown the unsubscriptions are skipped, so IAPController.Instance is not
        // touched while quitting.
        if (applicationQuitting)
            return;

        IAPController.Instance.OnPurchaseOrRestoreSucceeded -= DisableBuyButton;
        WKParentalGate.onShow -= EnabledBlur;
        WKParentalGate.onHide -= DisableBlur;
    }

    //#############################################################################
    // Priviledge Object Settings

    bool InteractionGate()
    {
        // True only while no privileged overlay is open; every title, play and parent transition
        // and each Open* method checks it first.
        if (currentPrivilegeElement == null)
            return true;
        else
            return false;
    }

    //#############################################################################
    // Title Screen Functions

    // Laden Title aus Play
    public void ToTitleScreen()
    {
        // Either builds the title from scratch (stage inactive) or turns the play screen back into
        // the title (stage already active), then slides in the shared title UI and starts the
        // idles.
        if (InteractionGate())
        {
            KillTitleTweens();

            currentActiveScreen = ScreenType.Title;

            // Durations are scaled by timeMult and delays offset by extraStart. Example: the stage
            // tween lasts 0.75 × 0.8 = 0.6 s and starts after 0.5 + 0.75 = 1.25 s.
            float timeMult = 0.8f;
            float extraStart = 0.75f;

            title.GetComponent<TitleAppearance>().StartAppear(0.01f + extraStart);

            // Inactive stage means it arrives fresh: both stage and shadow rise from y -2 (From
            // tweens end at the current position), and the play button gets a punch 0.75 s after
            // the stage lands.
            if (!stageParent.activeSelf)
            {
                ActivateElement(stageParent);
				playButton.GetComponent<RebuildElementStartPlaying>().SetTitleButton();
                ActivateElement(shadowPlane);

                shadowPlane.transform.DOMoveY(-2f, 0.75f * timeMult).From().SetEase(Ease.OutQuint).SetDelay(1f + extraStart);

                stageParent.transform.DOMoveY(-2f, 0.75f * timeMult).From().SetEase(Ease.OutBack).SetDelay(0.5f + extraStart).OnComplete(() =>
                {
                    playButton.transform.DOPunchScale(new Vector3(1, 1, 0) * 0.1f, 0.5f, 3, 0.001f).SetDelay(0.75f);
                });
            }
            else
            {
                // The stage is already showing, so only the play button changes; the transition
                // sound follows 0.26 s later.
                playButton.GetComponent<RebuildElementStartPlaying>().TransToTitleScreen();
                DOVirtual.DelayedCall(0.26f, () => {
                    if (WK_Sounds_Menu.Instance != null)
                        WK_Sounds_Menu.Instance.Play(WK_Sounds_Menu.Menu.ToTitleButton);
                });
            }

            // The rate box appears only when the remote setting is exactly "yes", two seconds in;
            // "%@" in the message is replaced by the localized app title.
            if (ChildProtectionSettings.getChildProtectionSettings(ChildProtectionSettings.RATE_APP_REMOTE_ENABLED) == "yes")
            {
                DOVirtual.DelayedCall(2f, () => {
                    PaperPlaneTools.RateBox.Instance.Show(TextLocalization.GetText("app.title"), TextLocalization.GetText("screen.rateapp.message").Replace("%@", TextLocalization.GetText("app.title")), TextLocalization.GetText("screen.rateapp.rate_button"), TextLocalization.GetText("screen.rateapp.delay_button"), TextLocalization.GetText("screen.rateapp.cancel_button"));
                });
            }

            ActivateElement(playButton_InvisibleUI);
            // The idles start only when this slide-in finishes, so leaving before then keeps them
            // from starting.
            playButton_InvisibleUI.transform.DOMoveY(-6f, 1f * timeMult).From().SetEase(Ease.OutQuint).SetDelay(0.25f).OnComplete(() =>
            {
                StartPlayButtonIdle();
                StartTitleIdle();
            });

            // The more-apps button is skipped on the first launch. If no promo is ready yet,
            // ShowMoreAppsButtonWhenItsReady waits for the event and removes itself once it fires.
            if (!IsLaunchedTheFirstTime)
            {
                ActivateElement(moreAppsButton.gameObject);
                DOVirtual.DelayedCall(1.2f + extraStart, () =>
                {
                    if (moreAppsButton.getPromoButtonAvailable())
                    {
                        moreAppsButton.MoveButtonIn();
                    }
                    else
                    {
                        moreAppsButton.onMoreAppsIsAvailable += ShowMoreAppsButtonWhenItsReady;
                    }
                })
                .SetTarget(moreAppsButton);
            }

            DOVirtual.DelayedCall(1.2f + extraStart, forParentsButton.MoveIn).SetTarget(forParentsButton);

            // Cleared at the very end, so the first title visit itself still counts as the first
            // launch and hides the more-apps button.
            IsLaunchedTheFirstTime = false;
        }
    }

    /// <summary>
    /// Title verlassen
    /// </summary>
    public void FromTitleScreen()
    {
        // Does not change currentActiveScreen; the following ToPlayScreen sets it.
        if (InteractionGate())
        {
            KillTitleTweens();

            // Play-button sound delayed 0.28 s into the change.
            DOVirtual.DelayedCall(0.28f, () => {

                if (WK_Sounds_Menu.Instance != null)
                    WK_Sounds_Menu.Instance.Play(WK_Sounds_Menu.Menu.ToPlayButton);

            });

            Ease ease = Ease.InQuint;

            float timeMult = 0.8f;

            title.GetComponent<TitleAppearance>().StartDisAppear(0.05f);

            // Stage and shadow get their stored transforms back but stay active, so ToPlayScreen
            // takes its already-active branch.
            ResetTransforms(stageParent);
            ResetTransforms(shadowPlane);

            playButton_InvisibleUI.transform.DOMoveY(-6f, 0.5f * timeMult).SetEase(ease).SetDelay(0f).OnComplete(() =>
            {
                DeActivateElement(playButton_InvisibleUI);
            });

            // Kills the button's tweens and its pending delayed MoveButtonIn first, then
            // unsubscribes the late-promo handler so it cannot move the button in after the title
            // is gone.
            moreAppsButton.DOKill();
            moreAppsButton.MoveButtonOut();
            moreAppsButton.onMoreAppsIsAvailable -= ShowMoreAppsButtonWhenItsReady;

            forParentsButton.DOKill();
            forParentsButton.MoveOut();

            // Both idles stop here; ToTitleScreen restarts them only after its slide-in completes.
            StopPlayButtonIdle();
            StopTitleIdle();
        }
    }

    // Title zum Play

    /// <summary>
    /// Play InvisibleUI 
    /// </summary>
    public void ToPlayScreen()
    {
        if (InteractionGate())
        {

            // Old play tweens are killed before new ones start, so From tweens begin from the
            // element's current pose.
            KillPlayTweens();

            StartHintsRoutine();

            currentActiveScreen = ScreenType.Play;

            float timeMult = 0.5f;
            float extraStart = 0f;

            ActivateElement(dragParent);

            // The true argument also finds inactive helpers; each is unfrozen after its own random
            // 0.05 to 1 s delay, so the pieces come loose one after another.
            PuzzleElementAttachmentHelper[] helpers = dragParent.GetComponentsInChildren<PuzzleElementAttachmentHelper>(true);

            for (int i = 0; i < helpers.Length; i++)
            {
                PuzzleElementAttachmentHelper attachmentHelper = helpers[i];

                DOVirtual.DelayedCall(UnityEngine.Random.Range(0.05f, 1f), () => {
                    attachmentHelper.FreezeElement(false);
                });
            }

            // Drag parent drops in from y 10 over 3 × 0.5 = 1.5 s.
            dragParent.transform.DOMoveY(10f, 3f * timeMult).From().SetEase(Ease.OutQuint).SetDelay(extraStart).OnComplete(() =>
            {

            });

            // Coming from the title the stage is active and only the button changes; coming from
            // the parent area the stage was deactivated, so it rises in again with its shadow.
            if (!stageParent.activeSelf)
            {
                ActivateElement(stageParent);
				playButton.GetComponent<RebuildElementStartPlaying>().SetPlayButton();
                ActivateElement(shadowPlane);

                shadowPlane.transform.DOMoveY(-2f, 0.75f * timeMult).From().SetEase(Ease.OutQuint).SetDelay(1f + extraStart);

                stageParent.transform.DOMoveY(-2f, 0.75f * timeMult).From().SetEase(Ease.OutBack).SetDelay(0.5f + extraStart).OnComplete(() =>
                {

                });
            } else
            {
                playButton.GetComponent<RebuildElementStartPlaying>().TransToPlayScreen();
            }

            // The buy button shows only when the store is initialized and the full version is not
            // bought; otherwise it is switched off directly.
            if (!IAPController.Instance.IsFullVersionPurchased() && IAPController.Instance.IsInitialized())
            {
                ActivateElement(buyFullVersion);
                buyFullVersion.transform.DOMoveY(-6f, 1f * timeMult).From().SetEase(Ease.OutQuint).SetDelay(0.5f + extraStart).OnComplete(() =>
                {

                });
            }
            else
            {
                buyFullVersion.SetActive(false);
            }

            ActivateElement(backToStartScreen);
            backToStartScreen.transform.DOMoveX(-6f, 1f * timeMult).From().SetEase(Ease.OutQuint).SetDelay(0.5f + extraStart).OnComplete(() =>
            {

            });

            ActivateElement(toParentGate);
            toParentGate.transform.DOMoveX(6f, 1f * timeMult).From().SetEase(Ease.OutQuint).SetDelay(0.5f + extraStart).OnComplete(() =>
            {

            });
        }
    }

    /// <summary>
    /// Play InvisibleUI Item verlassen
    /// </summary>
    public void FromPlayScreen()
    {
        // Hints are destroyed and their loop stopped before anything slides out. With timeMult 0.1
        // the drag parent leaves in 0.3 s and the buttons in 0.1 s.
        if (InteractionGate())
        {
            KillPlayTweens();

            ResetHintSystem();

            if (InteractionGate())
            {

                KillPlayTweens();

                float timeMult = 0.1f;

                dragParent.transform.DOMoveY(10f, 3f * timeMult).SetEase(Ease.InQuint).SetDelay(0f).OnComplete(() =>
                {
                    // DeActivateElement also restores the drag parent's stored transform, undoing
                    // the move to y 10, so the next From tween lands in the right place.
                    DeActivateElement(dragParent);

                    PuzzleElementAttachmentHelper[] helpers = dragParent.GetComponentsInChildren<PuzzleElementAttachmentHelper>(true);

                    foreach (PuzzleElementAttachmentHelper attachmentHelper in helpers)
                    {
                        // Pieces go back to their start positions and are frozen; ToPlayScreen
                        // unfreezes them on the next visit.
                        attachmentHelper.ResetElementPosition();
						attachmentHelper.FreezeElement(true);
                    }
                });

                // Bought: switched off at once; not bought: slides down and is then deactivated.
                if (!IAPController.Instance.IsFullVersionPurchased())
                {
                    buyFullVersion.transform.DOMoveY(-6f, 1f * timeMult).SetEase(Ease.InQuint).SetDelay(0f).OnComplete(() =>
                    {
                        DeActivateElement(buyFullVersion);
                    });
                }
                else
                {
                    buyFullVersion.SetActive(false);
                }

                backToStartScreen.transform.DOMoveX(-6f, 1f * timeMult).SetEase(Ease.InQuint).SetDelay(0f).OnComplete(() =>
                {
                    DeActivateElement(backToStartScreen);
                });

                toParentGate.transform.DOMoveX(6f, 1f * timeMult).SetEase(Ease.InQuint).SetDelay(0f).OnComplete(() =>
                {
                    DeActivateElement(toParentGate);
                });
            }
        }
    }

    // Parent InvisibleUI
    /// <summary>
    /// Parent InvisibleUI Item laden
    /// </summary>
    public void ToParentGate()
    {
        if (InteractionGate())
        {

            // Only parent-area tweens are killed here; the stage and shadow drop away and are
            // deactivated after 0.25 s.
            KillParentTweens();

            currentActiveScreen = ScreenType.Parent;
            chapterButtons.SetActive(true);

            float timeMult = 1f;
            float extraStart = 0.0f;

            if (WK_Sounds_Scene.Instance != null)
                WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.Bing05);

            shadowPlane.transform.DOMoveY(-3f, 0.25f * timeMult).SetEase(Ease.InQuint);

            stageParent.transform.DOMoveY(-3f, 0.25f * timeMult).SetEase(Ease.InQuint).OnComplete(() =>
            {
                DeActivateElement(stageParent);
                DeActivateElement(shadowPlane);
            });

            // Fensterlasche
            float windowtopbarDuration = 0.25f;
            float windowExtraStart = 0.25f;

            // Spacing starts folded at spacingMin so FoldOutParentGateFlags can spread the flags
            // once the bar has faded in.
            gametypeButtons.GetComponent<HorizontalLayoutGroup>().spacing = spacingMin;

            ActivateElement(windowTopBar);

            ActivateElement(chapterButtons);

            // When the fade starts, the fold sound follows 0.25 s later. When the fade finishes,
            // the gametype buttons appear, unfold and slide in from x 5.
            windowTopBar.GetComponent<Image>().DOFade(1f, windowtopbarDuration).SetDelay(windowExtraStart + extraStart).OnStart(() =>
            {
                DOVirtual.DelayedCall(0.25f, () =>
                {
                    if (WK_Sounds_Menu.Instance != null)
                        WK_Sounds_Menu.Instance.Play(WK_Sounds_Menu.Menu.FoldOpen);
                });
            }).OnComplete(() =>
            {
                ActivateElement(gametypeButtons);
                FoldOutParentGateFlags();

                gametypeButtons.transform.DOMoveX(5f, 0.5f * timeMult).From().SetEase(Ease.OutQuint).OnComplete(() =>
                {
                    // If no game type is selected yet, the first child's chapter buttons are
                    // loaded.
                    if (!gametypeButtons.GetComponent<GameTypeButtonsParent>().OneAlreadyActive())
                        gametypeButtons.transform.GetChild(0).GetComponent<GameTypeButton>().LoadMyChapterButtons();

                    if (ChapterLoadManager.Instance != null)
                    {
                        ChapterLoadManager.Instance.ShowCurrentChapterButtons();
                    }

                    // The scroll bar appears only after the slide-in, so it is not visible while
                    // the buttons are still moving.
                    scrollBar.SetActive(true);
                });
            });

            ActivateElement(windowTopBarWhite);

            windowTopBarWhite.GetComponent<UnityEngine.UI.Image>().DOFade(1f, windowtopbarDuration).SetDelay(windowExtraStart + extraStart).OnComplete(() =>
            {
            });

            ActivateElement(maskBG);
            maskBG.GetComponent<UnityEngine.UI.Image>().DOFade(1f, windowtopbarDuration).SetDelay(windowExtraStart + extraStart).OnComplete(() =>
            {
            });

            ActivateElement(backToPlayButton);
            backToPlayButton.transform.DOMoveY(5f, 1f * timeMult).From().SetEase(Ease.OutQuint).SetDelay(0.5f + extraStart).OnComplete(() =>
            {

            });

        }
    }
    /// <summary>
    /// Parent InvisibleUI Item verlassen
    /// </summary>
    public void FromParentScreen()
    {
        // Reverses ToParentGate: the flags fold in towards spacingMin, the buttons slide to x 8
        // over 0.4 s and are deactivated with the chapter buttons, and the bars and mask fade out
        // over 0.56 s.
        if (InteractionGate())
        {
            if (WK_Sounds_Scene.Instance != null)
                WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.SoftRise);

            KillParentTweens();

            float timeMult = 0.8f;

            FoldInParentGateFlags();

            gametypeButtons.transform.DOMoveX(8f, 0.5f * timeMult).OnComplete(() =>
            {
                DeActivateElement(gametypeButtons);
                DeActivateElement(chapterButtons);
            });

            windowTopBar.GetComponent<Image>().DOFade(0f, 0.7f * timeMult).OnComplete(() =>
            {
                DeActivateElement(windowTopBar);
            });

            windowTopBarWhite.GetComponent<Image>().DOFade(0f, 0.7f * timeMult).OnComplete(() =>
            {
                DeActivateElement(windowTopBarWhite);
            });

            maskBG.GetComponent<Image>().DOFade(0f, 0.7f * timeMult).OnComplete(() =>
            {
                DeActivateElement(maskBG);
            });

            if (ChapterLoadManager.Instance != null)
            {
                ChapterLoadManager.Instance.DisappearAllSmoothly();
            }

            backToPlayButton.transform.DOMoveY(5f, 0.5f * timeMult).SetEase(Ease.InQuint).OnComplete(() =>
            {
                DeActivateElement(backToPlayButton);
            });

            scrollBar.SetActive(false);

        }
    }

    /// <summary>
    /// Same exit as the parameterless version but with the stage-done sound, and maskBG is not
    /// faded or deactivated here.
    /// </summary>
    public void FromParentScreen(bool otherSound)
    {
        if (InteractionGate())
        {
            if (WK_Sounds_Scene.Instance != null)
                WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.CasualStageDone);

            KillParentTweens();

            float timeMult = 0.8f;

            FoldInParentGateFlags();

            gametypeButtons.transform.DOMoveX(8f, 0.5f * timeMult).OnComplete(() =>
            {
                DeActivateElement(gametypeButtons);
                DeActivateElement(chapterButtons);
            });

            windowTopBar.GetComponent<Image>().DOFade(0f, 0.7f * timeMult).OnComplete(() =>
            {
                DeActivateElement(windowTopBar);
            });

            windowTopBarWhite.GetComponent<Image>().DOFade(0f, 0.7f * timeMult).OnComplete(() =>
            {
                DeActivateElement(windowTopBarWhite);
            });


            if (ChapterLoadManager.Instance != null)
            {
                ChapterLoadManager.Instance.DisappearAllSmoothly();
            }

            backToPlayButton.transform.DOMoveY(5f, 0.5f * timeMult).SetEase(Ease.InQuint).OnComplete(() =>
            {
                DeActivateElement(backToPlayButton);
            });

            scrollBar.SetActive(false);

        }
    }

    public void ToGame()
    {
        // No InteractionGate check here. The button rises and grows 1.3× over 0.25 s and turns
        // 360° about world Y over 1 s; after that the stage drops to y -5 and StartGame runs once
        // it is hidden.
        float timeMult = 1f;

        dragParent.GetComponent<PuzzleElementDrawer>().StopSpawnRoutine();

        // Sound
        if (WK_Sounds_Scene.Instance != null)
            WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.SoftDoneTwo);

        playButton.transform.DOLocalMoveY(0.8f, 0.25f);
        playButton.transform.DOScale(playButton.transform.localScale * 1.3f, 0.25f).SetEase(Ease.OutBack);

        playButton.transform.DOBlendableRotateBy(new Vector3(0, 360, 0), 1f, RotateMode.WorldAxisAdd).SetEase(Ease.InOutBack).OnComplete(() =>
        {
            // The 1.6 passed with InBack sets the overshoot, so the drop first pulls up a little
            // before falling.
            shadowPlane.transform.DOMoveY(-5f, 0.5f * timeMult).SetEase(Ease.InBack, 1.6f);
            stageParent.transform.DOMoveY(-5f, 0.5f * timeMult).SetEase(Ease.InBack, 1.6f).OnComplete(() =>
            {
                DeActivateElement(stageParent);
                DeActivateElement(shadowPlane);

                StartGame();
            }).OnStart(() =>
            {
                if (WK_Sounds_Scene.Instance != null)
                    WK_Sounds_Scene.Instance.Play(WK_Sounds_Scene.PuzzleElement.SoftDone);
            });
        });
    }

    /// <summary>
    /// Chapter start from the parent area: the stage drops over 1 s, and only after it is
    /// deactivated does LevelManager load the given chapter and stage.
    /// </summary>
    public void ToGame(string _chapterName, int _currentStage)
    {
        float timeMult = 1f;

        dragParent.GetComponent<PuzzleElementDrawer>().StopSpawnRoutine();

        shadowPlane.transform.DOMoveY(-3f, 0.25f * timeMult).SetEase(Ease.InQuint);

        stageParent.transform.DOMoveY(-3f, 1f * timeMult).SetEase(Ease.InBack).OnComplete(() =>
        {
            DeActivateElement(stageParent);
            DeActivateElement(shadowPlane);

            LevelManager.Instance.LoadChapterPerParentButton(_chapterName, _currentStage);
        });

    }

    public void DisableBuyButton()
    {
        buyFullVersion.SetActive(false);
    }

    public void DisableChapterButtonsParent()
    {
        chapterButtons.SetActive(false);
    }

    //#############################################################################
    // IDLE

    // Playbutton

    void StartPlayButtonIdle()
    {
        // A running idle is stopped first, so repeated starts never run two loops at once.
        StopPlayButtonIdle();
        playButtonIdle = StartCoroutine(PlayButtonIdleRoutine());
    }

    void StopPlayButtonIdle()
    {
        if (playButtonIdle != null)
            StopCoroutine(playButtonIdle);
    }

    /// <summary>
    /// Picks one of three moves from a uniform r in [0, 1]: below 0.3 the first, 0.3 to 0.6 the
    /// second, above 0.6 the third, about 30/30/40 percent. Example: r = 0.45 runs PB_Idle02.
    /// </summary>
    private IEnumerator PlayButtonIdleRoutine()
    {
        yield return new WaitForSeconds(waitUntilStart_PB);

        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(waitInBetweenMin_PB, waitInBetweenMax_PB));

            float r = UnityEngine.Random.Range(0f, 1f);

            if (r < 0.3f)
                PB_Idle01(); // rollen

            if (r >= 0.3f && r <= 0.6f)
                PB_Idle02(); // drehen einlfach

            if (r > 0.6f)
                PB_Idle03(); // aufpumpen
        }
    }

    void PB_Idle01()
    {
        // DOComplete jumps any running play-button tween to its end first, so each idle move
        // starts from a finished pose.
        playButton.transform.DOComplete();

        playButton.transform.DOBlendableLocalRotateBy(new Vector3(0f, -360f, 0f), 1f, RotateMode.LocalAxisAdd).SetEase(Ease.InOutBack);
    }

    void PB_Idle02()
    {
        playButton.transform.DOComplete();

        // Same turn as PB_Idle01 but about the local Z axis.
        playButton.transform.DOBlendableLocalRotateBy(new Vector3(0f, 0f, -360), 1f, RotateMode.LocalAxisAdd).SetEase(Ease.InOutBack);
    }

    void PB_Idle03()
    {
        playButton.transform.DOComplete();

        playButton.transform.DOPunchScale(new Vector3(1, 1, 0) * 0.1f, 0.5f, 3, 0.001f);
    }

    // Title
    void StartTitleIdle()
    {
        // Letters are cached again at each start, shuffled, with the index reset.
        StopTitleIdle();

        CacheAllLetters();

        titleIdle = StartCoroutine(TitleIdleRoutine());
    }

    void StopTitleIdle()
    {
        if (titleIdle != null)
            StopCoroutine(titleIdle);
    }

    private IEnumerator TitleIdleRoutine()
    {
        // Loops until StopTitleIdle stops it; each pass takes the next letter and punches or
        // wobbles it with equal odds.
        yield return new WaitForSeconds(waitUntilStart_T);
        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(waitInBetweenMin_T, waitInBetweenMax_T));

            GameObject letter = GetLetter();

            float r = UnityEngine.Random.Range(0f, 1f);

            if (r < 0.5f)
                T_Idle01(letter); // aufpumpen

            if (r >= 0.5f)
                T_Idle02(letter); // wackeln
        }
    }

    /// <summary>
    /// Increments before reading, so right after CacheAllLetters the first letter returned is index
    /// 1. When the index hits the length it goes back to 0 and the array is reshuffled. With 5
    /// letters: 1, 2, 3, 4, then 0 of a new order.
    /// </summary>
    GameObject GetLetter()
    {
        letterIndex++;

        if (letterIndex == allLetters.Length)
        {
            letterIndex = 0;
            allLetters.Shuffle();
        }

        return allLetters[letterIndex];
    }

    void T_Idle01(GameObject _letter)
    {
        _letter.transform.DOComplete();

        _letter.transform.DOPunchScale(new Vector3(1, 1, 0) * 0.1f, 1, 3, 0.001f);
    }

    void T_Idle02(GameObject _letter)
    {
        _letter.transform.DOComplete();

        // Sign of a random value in [-1, 1] picks a wobble of +22.5° or -22.5°; Mathf.Sign gives 1
        // for 0.
        _letter.transform.DOPunchRotation(new Vector3(0, 0, Mathf.Sign(UnityEngine.Random.Range(-1f, 1f)) * 22.5f), 1, 3, 0.001f);
    }

    // Title Idle Chain
    void CacheAllLetters()
    {
        allLetters = title.GetComponent<TitleAppearance>().Letters();
        allLetters.Shuffle();
        letterIndex = 0;
    }

    //#############################################################################
    // PRIVILEDGED OBJECTS

    public void OpenBuyGame()
    {
        // Open* only works when no overlay is open; each Close* clears the privilege slot no
        // matter which overlay holds it.
        if (InteractionGate())
        {
            buyGameScreen.SetActive(true);
            currentPrivilegeElement = buyGameScreen;
        }
    }

    public void CloseBuyGame()
    {
        buyGameScreen.SetActive(false);
        currentPrivilegeElement = null;
    }

    public void OpenPaywall()
    {
        // If Show reports it did not open, nothing is recorded. Otherwise ClosePaywall is tied to
        // OnHide and removes itself, so each successful open is matched by one close.
        if (InteractionGate() && IAPController.Instance.IsInitialized())
        {
            if (!paywall.Show(PuzzlePurchases.fullversionSale, new PaywallViewSetup.ViewSetupVO()))
            {
                return;
            }

            paywall.OnHide += ClosePaywall;
            currentPrivilegeElement = paywall.gameObject;
        }
    }

    public void ClosePaywall()
    {
        paywall.OnHide -= ClosePaywall;
        currentPrivilegeElement = null;
    }

    public void OpenRalrenixAds()
    {
        if (InteractionGate())
        {
            adWall.SetActive(true);
            currentPrivilegeElement = adWall;
        }
    }

    public void CloseRalrenixAds()
    {
        adWall.SetActive(false);
        currentPrivilegeElement = null;
    }

    void ShowMoreAppsButtonWhenItsReady()
    {
        // Fires once: the handler removes itself after moving the button in.
        moreAppsButton.MoveButtonIn();
        moreAppsButton.onMoreAppsIsAvailable -= ShowMoreAppsButtonWhenItsReady;
    }

    public void OpenUnlockHint()
    {
        if (InteractionGate())
        {
            unlockHint.SetActive(true);
            currentPrivilegeElement = unlockHint;
        }
    }

    public void CloseUnlockHint()
    {
        unlockHint.SetActive(false);
        currentPrivilegeElement = null;
    }

    //#############################################################################
    // Generics

    void Update()
    {
        HandleAndroidBackButton();
    }

    //#############################################################################
    // ROUTINES

    void HandleAndroidBackButton()
    {
        // Back handling waits while any of these four transforms is still tweening, so a press
        // mid-transition is ignored, not queued.
        if (
            DOTween.IsTweening(title.transform) ||
            DOTween.IsTweening(playButton.transform)
            || DOTween.IsTweening(backToStartScreen.transform)
            || DOTween.IsTweening(backToPlayButton.transform)
            )
        {
            return;
        }

        // Escape is also what Android's back button reports.
        if (!Input.GetKeyDown(KeyCode.Escape)) { return; }

        // Paywall and parental gate deal with back themselves; a non-null gate instance counts as
        // open.
        if (PaywallManager.Instance.Visible || WKParentalGate.Instance != null)
        {
            return;
        }

        switch (currentActiveScreen)
        {
            // Each case runs the From and To pair the on-screen back buttons would run: parent to
            // play, play to title, title quits the app.
            case ScreenType.Parent:
                FromParentScreen();
                ToPlayScreen();
                break;
            case ScreenType.Play:
                FromPlayScreen();
                ToTitleScreen();
                break;
            case ScreenType.Title:
                Application.Quit();
                break;
        }
    }

    // MoveIn aus MenuSettings
    void MoveUIIn()
    {
    }

    // MoveOut aus MenuSettings als delegate
    void MoveUIOut(System.Action onCompleteAction)
    {
    }

    void EnabledBlur()
    {
    }

    void DisableBlur()
    {
    }

    void OnApplicationQuit()
    {
        // Read by OnDestroy to tell a shutdown from an ordinary destroy.
        applicationQuitting = true;
    }

    //#############################################################################
    // Intern

    // Button Transform Reset & Gameobject Disable

    /// <summary>
	/// Kills the running tweens of the title screen elements
	/// </summary>
    void KillTitleTweens()
    {
        // Only tweens on these objects' own transforms are killed; tweens on their children are
        // left running.
        CustomKillTween(title);
        CustomKillTween(playButton_InvisibleUI);
    }

    /// <summary>
	/// Resets the title rects. Necessary if you want to load level from different scene and reset the title
	/// </summary>
    public void ResetTitleRects()
    {
        // Restores stored transforms for the title-related elements; it works only where
        // InitialRectVals or InitialObjectVals components are present.
        ResetTransforms(playButton);
        ResetTransforms(backToStartScreen);
        ResetTransforms(buyFullVersion);
        ResetTransforms(toParentGate);

        ResetTransforms(stageParent);

        ResetTransforms(moreAppsButton.gameObject);
    }

    /// <summary>
	/// Kills the running tweens of the playscreen elements
	/// </summary>
    void KillPlayTweens()
    {
        // The stage is included, so a play transition also stops any stage slide still running.
        CustomKillTween(backToStartScreen);
        CustomKillTween(buyFullVersion);
        CustomKillTween(toParentGate);

        CustomKillTween(stageParent);
    }

    /// <summary>
	/// Resets the play rects. Necessary if you want to load level from different scene and reset the playscreen
	/// </summary>
    public void ResetPlayRects()
    {
        ResetTransforms(playButton);
        ResetTransforms(backToStartScreen);
        ResetTransforms(buyFullVersion);
        ResetTransforms(toParentGate);

        ResetTransforms(stageParent);
    }

    /// <summary>
	/// Kills the running tweens of the chapterparent elements
	/// </summary>
    void KillParentTweens()
    {
        CustomKillTween(backToPlayButton);
        CustomKillTween(gametypeButtons);
        CustomKillTween(windowTopBar);
        CustomKillTween(windowTopBarWhite);
        CustomKillTween(scrollBar);
    }

    /// <summary>
	/// Resets the parentgate rects. Necessary if you want to load level from different scene and reset the parentgate
	/// </summary>
    public void ResetParentRects()
    {
        ResetTransforms(backToPlayButton);
        ResetTransforms(gametypeButtons);
        ResetTransforms(windowTopBar);
        ResetTransforms(windowTopBarWhite);
        ResetTransforms(scrollBar);
    }

    // Activate / Deactivate Element
    void ActivateElement(GameObject g)
    {
        // Turning an element on also reactivates its DisableInputForASec, when it has one.
        g.SetActive(true);

        if (g != null && g.GetComponent<DisableInputForASec>())
            g.GetComponent<DisableInputForASec>().EnableAgain();
    }

    void DeActivateElement(GameObject g)
    {
        // Every deactivation also restores the stored transform, so the next From tween ends at
        // the element's original pose.
        g.SetActive(false);
        ResetTransforms(g);
    }

    /// <summary>
	/// Resets the Transforms and/or Rectanglesize of Objects. Necessary if you want to load level from different scene and want to give the object their default settings again
	/// </summary>
    /// <param name="g"></param>
    public void ResetTransforms(GameObject g)
    {
        // Either component may be present, both or neither; with neither the call does nothing.
        if (g != null && g.GetComponent<InitialRectVals>())
            g.GetComponent<InitialRectVals>().ResetElement();

        if (g != null && g.GetComponent<InitialObjectVals>())
            g.GetComponent<InitialObjectVals>().ResetTransforms();
    }

    public void CustomKillTween(GameObject _g)
    {
        // DOKill runs only when the transform has an active tween.
        if (_g != null && DOTween.IsTweening(_g.transform))
        {
            _g.transform.DOKill();
        }
    }

    /// <summary>
    /// CHaptermenu, deren Drag-Elemente sich registrieren, um für die Idle zur Verfügung zu stehen
    /// </summary>
    /// <param name="_dragObject"></param>
    public void RegisterMe(GameObject _dragObject)
    {
        // Type is set by call order: the first call gives forms/blue, the second colors/orange,
        // the third numbers/green, the fourth rebuild/red. A fifth call still adds MenuDraggerInfo
        // but assigns nothing.
        _dragObject.AddComponent<MenuDraggerInfo>();

        d_index++;
        switch (d_index)
        {
            case 1:
                dragObject_01 = _dragObject;
                PuzzleElementFactory.Instance.SetChapterSprites(_dragObject, ChapterButtonsType.forms, spriteScale, spriteParentNewYPos);

                dragObject_01.GetComponent<MenuDraggerInfo>().Type = ChapterButtonsType.forms;
                PuzzleElementFactory.Instance.SetSolidMaterial(dragObject_01, PuzzleElementSetup.ElementColor.blue);
                break;

            case 2:
                dragObject_02 = _dragObject;
                PuzzleElementFactory.Instance.SetChapterSprites(_dragObject, ChapterButtonsType.colors, spriteScale, spriteParentNewYPos);

                dragObject_02.GetComponent<MenuDraggerInfo>().Type = ChapterButtonsType.colors;
                PuzzleElementFactory.Instance.SetSolidMaterial(dragObject_02, PuzzleElementSetup.ElementColor.orange);
                break;

            case 3:
                dragObject_03 = _dragObject;
                PuzzleElementFactory.Instance.SetChapterSprites(_dragObject, ChapterButtonsType.numbers, spriteScale, spriteParentNewYPos);

                dragObject_03.GetComponent<MenuDraggerInfo>().Type = ChapterButtonsType.numbers;
                PuzzleElementFactory.Instance.SetSolidMaterial(dragObject_03, PuzzleElementSetup.ElementColor.green);
                break;

            case 4:
                dragObject_04 = _dragObject;
                PuzzleElementFactory.Instance.SetChapterSprites(_dragObject, ChapterButtonsType.rebuild, spriteScale, spriteParentNewYPos);

                dragObject_04.GetComponent<MenuDraggerInfo>().Type = ChapterButtonsType.rebuild;
                PuzzleElementFactory.Instance.SetSolidMaterial(dragObject_04, PuzzleElementSetup.ElementColor.red);
                break;
        }
    }

    /// <summary>
    /// ContinueButton registriert sich
    /// </summary>
    /// <param name="_dragObject"></param>
    public void RegisterMe(GameObject _dragObject, ChapterButtonsType type)
    {
        // Same setup as the order-based overload, but the slot is chosen by the given type, and
        // d_index is not changed.
        _dragObject.AddComponent<MenuDraggerInfo>();

        switch (type)
        {
            case ChapterButtonsType.forms:
                dragObject_01 = _dragObject;
                PuzzleElementFactory.Instance.SetChapterSprites(_dragObject, ChapterButtonsType.forms, spriteScale, spriteParentNewYPos);

                dragObject_01.GetComponent<MenuDraggerInfo>().Type = ChapterButtonsType.forms;
                PuzzleElementFactory.Instance.SetSolidMaterial(dragObject_01, PuzzleElementSetup.ElementColor.blue);
                break;

            case ChapterButtonsType.colors:
                dragObject_02 = _dragObject;
                PuzzleElementFactory.Instance.SetChapterSprites(_dragObject, ChapterButtonsType.colors, spriteScale, spriteParentNewYPos);

                dragObject_02.GetComponent<MenuDraggerInfo>().Type = ChapterButtonsType.colors;
                PuzzleElementFactory.Instance.SetSolidMaterial(dragObject_02, PuzzleElementSetup.ElementColor.orange);
                break;

            case ChapterButtonsType.numbers:
                dragObject_03 = _dragObject;
                PuzzleElementFactory.Instance.SetChapterSprites(_dragObject, ChapterButtonsType.numbers, spriteScale, spriteParentNewYPos);

                dragObject_03.GetComponent<MenuDraggerInfo>().Type = ChapterButtonsType.numbers;
                PuzzleElementFactory.Instance.SetSolidMaterial(dragObject_03, PuzzleElementSetup.ElementColor.green);
                break;

            case ChapterButtonsType.rebuild:
                dragObject_04 = _dragObject;
                PuzzleElementFactory.Instance.SetChapterSprites(_dragObject, ChapterButtonsType.rebuild, spriteScale, spriteParentNewYPos);

                dragObject_04.GetComponent<MenuDraggerInfo>().Type = ChapterButtonsType.rebuild;
                PuzzleElementFactory.Instance.SetSolidMaterial(dragObject_04, PuzzleElementSetup.ElementColor.red);
                break;
        }
    }

    /// <summary>
    /// Registriert die letzten Stages
    /// </summary>
    /// <param name="cType"></param>
    public void AutoLoadLastChapter(ChapterButtonsType cType)
    {
        // Each call adds another handler to StartGame, and ToGame runs all handlers added so far.
        // The play button's sprite and color follow the chosen chapter type.
        switch (cType)
        {
            case ChapterButtonsType.forms:
                StartGame += LevelManager.Instance.AutoLoadLastFormsChapter;
                playButton.GetComponent<RebuildElementStartPlaying>().SetSprites(doSprite_01, PuzzleElementSetup.ElementColor.blue);
                break;

            case ChapterButtonsType.colors:
                StartGame += LevelManager.Instance.AutoLoadLastColorsChapter;
                playButton.GetComponent<RebuildElementStartPlaying>().SetSprites(doSprite_02, PuzzleElementSetup.ElementColor.orange);
                break;

            case ChapterButtonsType.numbers:
                StartGame += LevelManager.Instance.AutoLoadLastNumbersChapter;
                playButton.GetComponent<RebuildElementStartPlaying>().SetSprites(doSprite_03, PuzzleElementSetup.ElementColor.green);
                break;

            case ChapterButtonsType.rebuild:
                StartGame += LevelManager.Instance.AutoLoadLastRebuildChapter;
                playButton.GetComponent<RebuildElementStartPlaying>().SetSprites(doSprite_04, PuzzleElementSetup.ElementColor.red);
                break;
        }

        // The play screen leaves first, then ToGame spins the button and starts the chapter once
        // the stage is gone.
        FromPlayScreen();
        ToGame();
    }

    //#############################################################################
    // Initialisierung

    void CachePuzzleObjects()
    {
        // Each object is cached only once, so repeated calls neither replace it nor add a second
        // InitialObjectVals.
        if (stageParent == null)
        {
            stageParent = PuzzleSceneManager.Instance.PuzzleTemplateParent.gameObject;
            stageParent.AddComponent<InitialObjectVals>();
            stageParent.SetActive(false);
        }

        if (dragParent == null)
        {
            dragParent = PuzzleSceneManager.Instance.DragElementDrawer.gameObject;
            dragParent.AddComponent<InitialObjectVals>();
            dragParent.SetActive(false);

            // Drag pieces are reset and frozen from the start, matching the state FromPlayScreen
            // leaves them in.
            PuzzleElementAttachmentHelper[] helpers = dragParent.GetComponentsInChildren<PuzzleElementAttachmentHelper>(true);

            foreach (PuzzleElementAttachmentHelper attachmentHelper in helpers)
            {
                attachmentHelper.ResetElementPosition();
                attachmentHelper.FreezeElement(true);
            }
        }

        if (playButton == null && stageParent != null)
        {
            // The play button is the PuzzleElement that GetComponentInChildren finds under the
            // stage.
            playButton = stageParent.GetComponentInChildren<PuzzleElement>().gameObject;
        }
    }


    // Intime Corountines Settings Infuencing

    // Implementiert als Workaround
    GameObject lastDelayButton;

    /// <summary>
    /// Wird benötigt, um im Head des Spiels noch irgendeine oder selbe Stufe zu laden
    /// </summary>
    /// <returns></returns>
    public bool AllowedToTrigger()
    {
        // Returns false for one second after SetLastDelayButton.
        if (lastDelayButton == null)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Passt den LastDelayButton an
    /// </summary>
    /// <param name="button"></param>
    public void SetLastDelayButton(GameObject button)
    {
        // A new call stops the pending clear, so the one-second block counts from the most recent
        // button.
        if (clearLast != null)
            StopCoroutine(clearLast);

        lastDelayButton = button;

        clearLast = StartCoroutine(ClearlastDelayButton());
    }

    /// <summary>
    /// Löscht den letzten DelayButton
    /// </summary>
    /// <returns></returns>
    IEnumerator ClearlastDelayButton()
    {
        yield return new WaitForSeconds(1f);
        lastDelayButton = null;
    }

    /// <summary>
    /// Fahnenspacing in die andere Richtung als normal laufen lassen
    /// </summary>
    void FoldOutParentGateFlags()
    {
        // Stopping the other direction first keeps two lerps from fighting over the spacing value.
        if (spacingValsParent != null)
            StopCoroutine(spacingValsParent);

        spacingValsParent = StartCoroutine(ToFloatValue(spacingMax, foldOutSpeed));
    }

    /// <summary>
    /// Fahnenspacing in die normale Richtung laufen lassen
    /// </summary>
    void FoldInParentGateFlags()
    {
        if (spacingValsParent != null)
            StopCoroutine(spacingValsParent);

        spacingValsParent = StartCoroutine(ToFloatValue(spacingMin, foldInSpeed));
    }

    /// <summary>
    /// Den FoldIn/Out Ablauf normal stoppen
    /// </summary>
    void StopFolding()
    {
        if (spacingValsParent != null)
            StopCoroutine(spacingValsParent);
    }

    /// <summary>
    /// Every frame the spacing moves deltaTime × speed of the way that is left, and Lerp clamps t
    /// to 1. At 60 fps the fold-out (speed 4) covers about 6.7% per frame, so the 216-unit gap
    /// shrinks below 0.05 after roughly 120 frames, about 2 s. The fold-in (speed 8) takes about 1
    /// s.
    /// </summary>
    IEnumerator ToFloatValue(float goal, float speed)
    {
        while (Mathf.Abs(goal - gametypeButtons.GetComponent<HorizontalLayoutGroup>().spacing) > 0.05f)
        {
            gametypeButtons.GetComponent<HorizontalLayoutGroup>().spacing = Mathf.Lerp(gametypeButtons.GetComponent<HorizontalLayoutGroup>().spacing, goal, Time.deltaTime * speed);
            yield return null;
        }

        // Snaps to the exact goal once within 0.05, so the spacing ends exactly at spacingMin or
        // spacingMax.
        gametypeButtons.GetComponent<HorizontalLayoutGroup>().spacing = goal;
        StopFolding();
    }
}

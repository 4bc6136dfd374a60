// The LevelSelection scene as the Unity editor would have serialized it: title, play and parents' screens,
// the menu stage with its play button, the rope drawer, the paywall and the chapter table (blank placeholder art).
using System;
using System.Collections.Generic;
using System.Linq;
using SOLLETIX.MoreApps;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using B = global::Build;
using Shape = PuzzleElementSetup.ElementShape;

/// <summary>
/// Builds the LevelSelection scene in code. Components are added in the order their start-up needs,
/// as the notes in Build say, so reordering steps can change behaviour.
/// </summary>
public static class MenuScene
{
    public const string Name = "LevelSelection";
    /// <summary>
    /// These paths are passed both to RegisterPrefab and to Resources.Load below, so each pair must
    /// stay identical. RegisterAssets must run before Build loads them.
    /// </summary>
    const string ChapterButtonPath = "Host/ChapterButton";
    const string HintPath = "Host/TouchHint";
    const string TrailPath = "Host/HintTrail";
    const string PackagePath = "Host/PackageCard";

    // Prefab assets that only the scene references (Unity keeps them as assets beside the scene).
    public static void RegisterAssets()
    {
        Host.RegisterPrefab(ChapterButtonPath, ChapterButton);
        Host.RegisterPrefab(HintPath, Hint);
        // The hint trail prefab is a bare particle system.
        Host.RegisterPrefab(TrailPath, () => B.Obj("HintTrail", null, typeof(ParticleSystem)));
        Host.RegisterPrefab(PackagePath, PackageCard);
    }

    public static void Build()
    {
        B.Obj("AppSetup", null, typeof(WK_AppSetup));
        B.SceneSounds();
        var menuSounds = B.Obj("SoundsMenu").AddComponent<WK_Sounds_Menu>();
        B.Set(menuSounds, "menuClips", B.Clips<WK_Sounds_Menu.Menu>());
        B.Set(menuSounds, "notificationClips", B.Clips<WK_Sounds_Menu.Notifications>());
        // The stage camera later gets the blur. The puzzle camera renders the UI canvas.
        Camera stageCam = B.Cameras(null, out Camera puzzleCam);
        B.Obj("EventSystem", null, typeof(EventSystem));

        // Stage: the play button lives in the menu puzzle set's template; PuzzleSceneManager copies it under StageParent.
        GameObject shadowPlane = B.At(B.Obj("ShadowPlane", null, typeof(ShadowPlaneBehaviour)), 0, -0.6f);
        // Decorations are parented to the shadow plane, so they follow its offset of -0.6.
        UnityEngine.Object.Instantiate(Prefabs.Decorations(), shadowPlane.transform).name = "MenuDecorations";
        GameObject stageParent = B.Obj("StageParent");
        // PuzzleSceneManager wakes before the drawer, which asks it for the dragging mode.
        GameObject psmObject = B.Obj("PuzzleSceneManager", null, typeof(AutoSelectPuzzleManager));
        GameObject template = MenuStageTemplate();
        PuzzleElementDrawer drawer = B.Drawer();
        var psm = psmObject.AddComponent<PuzzleSceneManager>();
        // Menu dragging mode; the drawer reads this value from the manager.
        psm.draggingMode = PuzzleSceneManager.DraggingMode.menu;
        psm.elementDrawer = drawer;
        psm.puzzleTemplateParent = stageParent.transform;
        B.Set(psm, "shadowPlane", shadowPlane);
        // One piece per game type; MenuManager.RegisterMe gives each its chapter sprite and colour.
        var pieces = new[] { Shape.square, Shape.triangle, Shape.circle, Shape.star }.Select(shape => new PuzzleElementSetup { shape = shape, color = PuzzleElementSetup.ElementColor.blue, size = PuzzleElementSetup.ElementSize.casual });
        B.Set(psm, "puzzleSets", B.PuzzleSets(template, pieces.ToList()));

        // UI: a camera-space canvas in front of the puzzle camera, 1080 pixels to 10 world units.
        var canvas = B.Ui("Canvas", null, typeof(Canvas)).transform;
        var c = canvas.GetComponent<Canvas>();
        c.renderMode = RenderMode.ScreenSpaceCamera;
        c.worldCamera = puzzleCam;
        // 10 / 1080 ≈ 0.00926 units per pixel, so a UI x of -800 sits about 7.4 world units left
        // of centre.
        canvas.localScale = Vector3.one * (10f / 1080f);
        // Layer 5 is Unity's built-in UI layer.
        canvas.gameObject.layer = 5;

        // The paywall starts (hidden) before MenuManager, which may show it at its own start.
        PaywallManager paywall = Paywall();
        var menu = B.Obj("MenuManager").AddComponent<MenuManager>();
        B.Set(menu, "timeBeforeShowHints", 3f);
        B.Set(menu, "minHintIntervalTime", 2f);
        B.Set(menu, "maxHintIntervalTime", 4f);
        menu.shadowPlane = shadowPlane;
        menu.doSprite_01 = B.Sprite("FormsIcon");
        menu.doSprite_02 = B.Sprite("ColorsIcon");
        menu.doSprite_03 = B.Sprite("NumbersIcon");
        menu.doSprite_04 = B.Sprite("RebuildIcon");

        TitleScreen(canvas, menu);
        PlayScreen(canvas, menu);
        ParentsScreen(canvas, menu);
        Overlays(canvas, menu);
        // Assigned after the screens are built, but still before any Start runs.
        menu.paywall = paywall;

        B.Obj("FreeIAP", null, typeof(WK_FreeIAP));
        // The blur effect stays off until WK_BlurController is asked for it.
        stageCam.gameObject.AddComponent<WK_BlurController>().GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = false;
    }

    // The menu stage: a template holding the 3D play button (PlayButton3D), tappable and the target of rope pieces.
    static GameObject MenuStageTemplate()
    {
        var root = B.Obj("MenuStage");
        var button = B.Obj("PlayButton3D", root.transform, typeof(BoxCollider));
        // The perspective raycast layer makes ScreenPoint project it through the perspective
        // camera. This matches the perspective camera source set on its start script.
        button.layer = LayerMask.NameToLayer("RaycastPerspective");
        button.GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.3f);
        var element = button.AddComponent<PuzzleElement>();
        element.ElementSetup = new PuzzleElementSetup { shape = Shape.circle, color = PuzzleElementSetup.ElementColor.blue };
        var mesh = B.Obj("Mesh", button.transform, typeof(MeshRenderer));
        mesh.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Standard")) { name = "PlayButtonMaterial" };
        var spriteParent = B.Obj("SpriteParent", button.transform);
        B.Obj("Sprite", spriteParent.transform, typeof(SpriteRenderer));
        var start = button.AddComponent<RebuildElementStartPlaying>();
        start._camSourceType = CamSourceType.perspective;
        start.titleSprite = B.Sprite("TitlePlaySprite");
        start.playSprite = B.Sprite("PlaySprite");
        start.animDurationToPlay = 0.8f;
        start.animDurationToTitle = 0.8f;
        return root;
    }

    static Text Label(string name, Transform parent, string key)
    {
        var t = B.Text(name, parent, key);
        t.gameObject.AddComponent<TextLabelLocalization>();
        return t;
    }

    static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    static void TitleScreen(Transform canvas, MenuManager menu)
    {
        var clouds = Hidden(B.At(B.Image("Clouds", canvas).gameObject, 0, 350));
        var title = B.At(B.Ui("Title", canvas), 0, 300);
        // Eleven letters at x = (i - 5) * 90: Letter1 at -450, Letter6 at 0, Letter11 at 450.
        string letters = "SHAPEPUZZLE";
        for (int i = 0; i < letters.Length; i++)
        {
            var letter = B.At(B.Text("Letter" + (i + 1), title.transform, letters[i].ToString()).gameObject, (i - 5) * 90f, 0);
            letter.AddComponent<InitialRectVals>();
            // A tap on a letter makes it grow with a plop.
            var anims = letter.AddComponent<UI_Anims>();
            letter.AddComponent<Button>().onClick.AddListener(() => anims.GrowPunch(0.3f));
        }
        title.AddComponent<InitialRectVals>();
        title.AddComponent<TitleAppearance>().clouds = clouds;
        menu.title = title;

        // Leaving the title runs before entering the play screen.
        var play = B.At(B.Button("PlayButton", canvas, () => { menu.FromTitleScreen(); menu.ToPlayScreen(); }).gameObject, 0, -300);
        play.AddComponent<InitialRectVals>();
        menu.playButton_InvisibleUI = Hidden(play);

        var moreApps = B.At(B.Ui("MoreAppsButton", canvas), -800, -420);
        moreApps.AddComponent<InitialRectVals>();
        menu.moreAppsButton = Hidden(moreApps).AddComponent<MoreAppsButtonController>();

        // For parents: WK_HelpButton moves its 2D visuals (the clickable button) in from the right.
        var forParents = B.At(B.Ui("ForParents", canvas), 780, -420);
        var visuals = B.Button("ForParentsButton", forParents.transform);
        B.Text("ForParentsLabel", visuals.transform, "screen.start.item.for_parents");
        var visuals3D = Hidden(B.Obj("ForParentsVisuals3D", forParents.transform, typeof(TextMesh)));
        var help = forParents.AddComponent<WK_HelpButton>();
        visuals.onClick.AddListener(help.OnClick);
        B.Set(help, "visuals2D", visuals.transform);
        B.Set(help, "visuals3D", visuals3D.transform);
        // -x: the visuals travel leftwards, arriving from the right edge.
        B.Set(help, "moveInDirection", new Vector3(-1, 0, 0));
        menu.forParentsButton = help;
    }

    static void PlayScreen(Transform canvas, MenuManager menu)
    {
        var screen = B.Ui("PlayScreen", canvas);
        menu.playScreenParent = screen;
        menu.backToStartScreen = PlayScreenButton("BackButton", screen.transform, -800, 420, () => { menu.FromPlayScreen(); menu.ToTitleScreen(); });
        menu.buyFullVersion = PlayScreenButton("UnlockButton", screen.transform, 0, -440, menu.OpenPaywall);
        B.Text("UnlockLabel", menu.buyFullVersion.transform, "iap.button.unlock");
        // A full-version level button: while the full version is not bought its lock shows and a click opens the paywall.
        var level = B.At(B.Ui("LevelButton", screen.transform, typeof(LevelSelectionButton)), 600, -440).GetComponent<LevelSelectionButton>();
        B.Set(level, "starIcon", B.Image("StarIcon", level.transform));
        B.Set(level, "iapLockGameobject", B.Image("LevelLock", level.transform).gameObject);
        // A full-version-only button, so its lock and paywall path are what this scene exercises.
        B.Set(level, "fullVersionOnly", true);
        level.gameObject.AddComponent<Button>().onClick.AddListener(level.OnClick);
        menu.toParentGate = PlayScreenButton("ParentsButton", screen.transform, 800, 420, () => { menu.FromPlayScreen(); menu.ToParentGate(); });
        B.Set(menu, "hintTemplate", Resources.Load<GameObject>(HintPath));
    }

    static GameObject PlayScreenButton(string name, Transform parent, float x, float y, UnityEngine.Events.UnityAction onClick)
    {
        var go = B.At(B.Button(name, parent, onClick).gameObject, x, y);
        go.AddComponent<InitialRectVals>();
        // On 18:9 screens the button moves 60 pixels inwards, clear of the rounded corners.
        B.Set(go.AddComponent<PositionAdjustment>(), "iPhoneX_Adjustment", new Vector3(-Math.Sign(x), -Math.Sign(y), 0) * 60f);
        return Hidden(go);
    }

    static void ParentsScreen(Transform canvas, MenuManager menu)
    {
        var parents = B.Ui("ParentsScreen", canvas);
        menu.parentGateParent = parents;
        menu.maskBG = Hidden(B.Image("MaskBackground", parents.transform).gameObject);
        menu.windowTopBar = Hidden(B.At(B.Image("WindowTopBar", parents.transform).gameObject, 0, 380));
        Label("WindowTitle", menu.windowTopBar.transform, "screen.parents.title");
        menu.windowTopBarWhite = Hidden(B.At(B.Image("WindowTopBarWhite", parents.transform).gameObject, 0, 370));
        menu.backToPlayButton = B.At(B.Button("BackToPlayButton", parents.transform, () => { menu.FromParentScreen(); menu.ToPlayScreen(); }).gameObject, -800, 420);
        menu.backToPlayButton.AddComponent<InitialRectVals>();
        Hidden(menu.backToPlayButton);

        // Game type tabs, each showing its chapters.
        var types = B.At(B.Ui("GameTypeButtons", parents.transform, typeof(HorizontalLayoutGroup), typeof(GameTypeButtonsParent)), 0, 250);
        types.AddComponent<InitialRectVals>();
        // Tab order on screen follows this array. The label key uses the enum's lower-case name,
        // e.g. "screen.parents.type.forms".
        foreach (ChapterButtonsType type in new[] { ChapterButtonsType.forms, ChapterButtonsType.colors, ChapterButtonsType.numbers, ChapterButtonsType.rebuild })
        {
            string typeName = B.Capital(type);
            var tab = B.Button(typeName + "Tab", types.transform);
            var gameType = tab.gameObject.AddComponent<GameTypeButton>();
            tab.onClick.AddListener(gameType.LoadMyChapterButtons);
            B.Set(gameType, "type", type);
            Label(typeName + "Label", tab.transform, "screen.parents.type." + type);
        }
        menu.gametypeButtons = Hidden(types);

        // The chapter window: a scroll view whose content grid receives the chapter buttons.
        var window = B.Ui("ChapterWindow", parents.transform);
        var scroll = B.At(B.Ui("ChapterScroll", window.transform, typeof(ScrollRect)), 0, -80);
        var grid = B.Ui("ChapterGrid", scroll.transform, typeof(GridLayoutGroup));
        var scrollRect = scroll.GetComponent<ScrollRect>();
        scrollRect.content = (RectTransform)grid.transform;
        // Vertical scrolling only; the vertical scrollbar below is the only one wired.
        scrollRect.horizontal = false;
        var bar = B.At(B.Ui("ChapterScrollbar", window.transform, typeof(Scrollbar), typeof(ScrollBarSizeOverride)), 860, -80);
        scrollRect.verticalScrollbar = bar.GetComponent<Scrollbar>();
        menu.scrollBar = Hidden(bar);
        menu.chapterButtons = Hidden(window);

        var manager = B.Obj("ChapterLoadManager").AddComponent<ChapterLoadManager>();
        Chapters(manager.forms, "Forms");
        Chapters(manager.colors, "Colors");
        Chapters(manager.numbers, "Numbers");
        Chapters(manager.rebuild, "Rebuild");
        B.Set(manager, "gridElementsParent", grid);
        B.Set(manager, "chapterButtonPrefab", Resources.Load<GameObject>(ChapterButtonPath));

        // The reset is hold-to-confirm: a press delay button whose countdown end is wired to the reset.
        var reset = B.At(B.Image("ResetButton", window.transform).gameObject, 700, -440);
        Label("ResetLabel", reset.transform, "screen.parents.reset");
        // An empty image array: the reset button fades no images while held.
        var hold = PressDelay(reset.AddComponent<HoldToConfirm>(), new Image[0], "Reset");
        // Holding the reset for the full hold time deletes the stored level progress.
        hold.confirmed.AddListener(manager.DeleteAllPlayerPrefsLevelKeys);
    }

    // What the editor wires to a press delay button's countdown end (its TMinusZero) as a persistent call.
    class HoldToConfirm : UIButtonPressDelay
    {
        /// <summary>
        /// Created inline so a listener can be attached right after AddComponent.
        /// </summary>
        public UnityEngine.Events.UnityEvent confirmed = new UnityEngine.Events.UnityEvent();

        protected override void TMinusZero()
        {
            confirmed.Invoke();
        }
    }

    // A press delay button's parts: the images it fades in, its progress bar and countdown hint; held 1.5 seconds.
    static T PressDelay<T>(T button, Image[] images, string prefix) where T : UIButtonPressDelay
    {
        button.images = images;
        button.overlays = new Image[0];
        button.progressBar = B.Image(prefix + "Progress", button.transform);
        button.hint = B.Text(prefix + "Hint", button.transform, "");
        B.Set(button, "holdTime", 1.5f);
        return button;
    }

    // Two chapters per game type; the second one is in the full version only.
    static void Chapters(List<ChapterLoadManager.Chapters> list, string type)
    {
        // Each type gets "Type_1" and "Type_2", with difficulty 1 and 2. Non-rebuild chapters have
        // 5 and 10 stages; rebuild chapters have 1 each.
        for (int i = 1; i <= 2; i++)
        {
            list.Add(new ChapterLoadManager.Chapters
            {
                name = type + "_" + i,
                logoSprite = B.Sprite(type + "_" + i + "_Logo"),
                fullVersionOnly = i == 2,
                difficulty = i,
                // A rebuild chapter is one stage: its model (PuzzleSceneManager counts it done as stage 1).
                stagesCount = type == "Rebuild" ? 1 : 5 * i
            });
        }
    }

    static GameObject ChapterButton()
    {
        var go = B.Ui("ChapterButton");
        var image = go.AddComponent<Image>();
        var content = PressDelay(go.AddComponent<ChapterContent>(), new[] { image }, "Hold");
        B.Set(content, "logoImage", B.Image("Logo", go.transform));
        B.Set(content, "progressFill", B.Image("Progress", go.transform));
        B.Set(content, "finishedMark", B.Image("Finished", go.transform).gameObject);
        B.Set(content, "onceFinishedMark", B.Image("OnceFinished", go.transform).gameObject);
        B.Set(content, "lockIcon", B.Image("Lock", go.transform).gameObject);
        // Three marks, Difficulty1 to Difficulty3, in that order.
        B.Set(content, "difficultyMarks", Enumerable.Range(1, 3).Select(i => B.Image("Difficulty" + i, go.transform).gameObject).ToArray());
        return go;
    }

    static GameObject Hint()
    {
        var go = B.Ui("TouchHint");
        go.AddComponent<Image>().sprite = B.Sprite("HintFinger");
        B.Set(go.AddComponent<TouchHint>(), "trailObjectPrefab", Resources.Load<GameObject>(TrailPath));
        return go;
    }

    static void Overlays(Transform canvas, MenuManager menu)
    {
        // Each overlay starts hidden and closes through its own MenuManager method.
        menu.adWall = Overlay(canvas, "AdWall", "screen.adwall.title", menu.CloseRalrenixAds);
        menu.unlockHint = Overlay(canvas, "UnlockHint", "screen.unlock.hint", menu.CloseUnlockHint);
        menu.buyGameScreen = Overlay(canvas, "BuyGameScreen", "screen.buygame.title", menu.CloseBuyGame);
        // The buy-game screen closes before the paywall opens.
        var buy = B.At(B.Button("BuyGameBuyButton", menu.buyGameScreen.transform, () => { menu.CloseBuyGame(); menu.OpenPaywall(); }).gameObject, 0, -200);
        Label("BuyGameBuyLabel", buy.transform, "iap.button.unlock");
    }

    static GameObject Overlay(Transform canvas, string name, string key, UnityEngine.Events.UnityAction close)
    {
        var go = B.Image(name, canvas).gameObject;
        Label(name + "Text", go.transform, key);
        var closeButton = B.At(B.Button(name + "CloseButton", go.transform, close).gameObject, 700, 400);
        Label(name + "CloseLabel", closeButton.transform, "button.close");
        return Hidden(go);
    }

    // The paywall on its own overlay canvas: main bundle offer, sub-package cards, restore and exit.
    static PaywallManager Paywall()
    {
        var canvas = B.OverlayCanvas("PaywallCanvas", 10);
        var paywall = B.Ui("Paywall", canvas.transform, typeof(CanvasGroup));
        var t = paywall.transform;
        var blur = B.Image("PaywallBlurBackground", t).gameObject;
        var plain = B.Image("PaywallBackground", t).gameObject;
        var main = B.Ui("PaywallMainPanel", t);
        var mt = main.transform;

        var titleGo = B.Ui("PaywallTitle", mt);
        B.Text("PaywallTitleText", titleGo.transform, "");
        var description = B.Ui("PaywallDescription", mt);
        B.Text("PaywallDescriptionText", description.transform, "");
        var buy = B.Button("PaywallBuyButton", mt);
        // The main, promo and bundle buttons all carry WK_InAppButton and all call OnClickBuy.
        buy.gameObject.AddComponent<WK_InAppButton>();
        B.Text("PaywallBuyLabel", buy.transform, "");
        var teaser = B.Text("PaywallTeaser", mt, "");
        var promo = B.Button("PaywallPromoButton", mt);
        promo.gameObject.AddComponent<WK_InAppButton>();
        var priceTag = B.Image("PromoPriceTag", promo.transform);
        var promoTitle = B.Text("PromoTitle", promo.transform, "");

        var salePanel = B.Ui("SalePanel", mt);
        var st = salePanel.transform;
        var saleTag = B.Image("SaleTag", st).gameObject;
        saleTag.AddComponent<InitialRectVals>();
        var packages = B.Ui("Packages", mt, typeof(HorizontalLayoutGroup));
        var bottom = B.Ui("PaywallBottom", t);
        var restore = B.Button("PaywallRestoreButton", bottom.transform);
        // The restore label must exist before recoverSales looks it up with GetComponentInChildren
        // below.
        B.Text("PaywallRestoreLabel", restore.transform, "");
        var exit = B.Button("PaywallExitButton", t);
        exit.gameObject.AddComponent<PaywallExitButtonAnim>();
        // The loading screen starts hidden; only the add-on view gets a reference to it.
        var loading = Hidden(B.Image("IAPLoadingScreen", t).gameObject).AddComponent<IAPLoadingScreen>();

        var manager = paywall.AddComponent<PaywallManager>();
        buy.onClick.AddListener(manager.OnClickBuy);
        promo.onClick.AddListener(manager.OnClickBuy);
        restore.onClick.AddListener(manager.OnClickRestore);
        exit.onClick.AddListener(manager.Hide);

        var view = paywall.AddComponent<PaywallViewSetup>();
        B.Set(view, "paywallDescription", description);
        B.Set(view, "paywallTitle", titleGo);
        B.Set(view, "purchaseButton", buy.gameObject);
        B.Set(view, "purchaseButtonSelectable", buy);
        B.Set(view, "restoreButton", restore.gameObject);
        B.Set(view, "leftTeaserText", teaser);
        B.Set(view, "promoButton", promo.gameObject);
        B.Set(view, "promoButtonSelectable", promo);
        B.Set(view, "promoPriceTag", priceTag);
        B.Set(view, "promoTitleText", promoTitle);

        var addon = paywall.AddComponent<PaywallViewSetup_Addon>();
        addon.logicVisuals = B.Sprite("LogicPackage");
        addon.rebuildVisuals = B.Sprite("RebuildPackage");
        addon.saleDescription = B.Text("SaleDescription", st, "");
        addon.saleValue = B.Text("SaleValue", st, "");
        addon.mainPkgTitle = B.Text("MainPackageTitle", st, "");
        addon.mainPkgSubtitle = B.Text("MainPackageSubtitle", st, "");
        addon.invalidPrice = B.Text("InvalidPrice", st, "");
        addon.validPrice = B.Text("ValidPrice", st, "");
        var bundleBuy = B.Button("BundleBuyButton", st, manager.OnClickBuy);
        bundleBuy.gameObject.AddComponent<WK_InAppButton>();
        addon.buyButtonDesc = B.Text("BundleBuyLabel", bundleBuy.transform, "");
        addon.recoverSales = restore.GetComponentInChildren<Text>();
        addon.saletag = saleTag;
        addon.exitButton = exit.gameObject;
        addon.pkgPrefab = Resources.Load<GameObject>(PackagePath);
        addon.pkgParent = packages;
        addon.addonLoadingScreen = loading;
        addon.bottom = bottom;
        addon.salePanel = salePanel;
        addon.mainPanel = (RectTransform)mt;

        // Holds both the blur and the plain background so one can stand in for the other.
        var blurAlternative = paywall.AddComponent<PayWall_BlurAlternative>();
        B.Set(blurAlternative, "blurBackground", blur);
        B.Set(blurAlternative, "alternativeBackground", plain);
        return manager;
    }

    static GameObject PackageCard()
    {
        var go = B.Ui("PackageCard");
        go.AddComponent<Image>();
        var card = go.AddComponent<Package_Appearance>();
        B.Set(card, "visualContent", B.Image("PackageVisual", go.transform));
        B.Set(card, "title", B.Text("PackageTitle", go.transform, ""));
        B.Set(card, "subtitle", B.Text("PackageSubtitle", go.transform, ""));
        B.Set(card, "priceValue", B.Text("PackagePrice", go.transform, ""));
        var button = B.Button("PackageBuyButton", go.transform);
        B.Set(card, "buttonText", B.Text("PackageBuyLabel", button.transform, ""));
        // The card's button forwards clicks to its own click action, which the card also keeps.
        var action = button.gameObject.AddComponent<PaywallClickAction>();
        button.onClick.AddListener(action.OnClick);
        B.Set(card, "clickAction", action);
        return go;
    }
}

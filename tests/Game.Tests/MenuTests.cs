// Issue 3: the menu scene LevelSelection (MenuManager's jobs 1-6) and the rules they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Escape steps back one screen at a time. While an overlay such as the paywall or the parental
    /// gate is shown, it only acts on that overlay.
    /// </summary>
    [Fact]
    public void ButtonsAndEscapeStepThroughTheScreensUnlessAnOverlayIsShown()
    {
        StartMenu();
        Type("click PlayButton", "wait 1.5");
        Assert.NotNull(Find("ParentsButton"));
        Assert.Null(Find("PlayButton"));
        Type("click ParentsButton", "wait 2");
        Assert.NotNull(Find("BackToPlayButton"));
        Escape();
        Type("wait 1.5");
        Assert.Null(Find("BackToPlayButton"));
        Type("click ParentsButton", "wait 2", "click BackToPlayButton", "wait 1.5");
        Assert.NotNull(Find("ParentsButton"));

        // Back from the unlock screen opens the paywall over the play screen, which stays
        // underneath.
        Type("click UnlockButton", "wait 1", "click BackButton", "wait 1");
        Assert.True(PaywallManager.Instance.Visible);
        Assert.NotNull(Find("BackButton"));
        // This escape closes only the paywall, so BackButton is still there.
        Escape();
        Type("wait 1");
        Assert.False(PaywallManager.Instance.Visible);
        Assert.NotNull(Find("BackButton"));
        // With no overlay left, escape goes back to the start screen.
        Escape();
        Type("wait 2.5");
        Assert.NotNull(Find("PlayButton"));
        Assert.Null(Find("BackButton"));
        Type("click PlayButton", "wait 1.5", "click BackButton", "wait 2.5");
        Assert.NotNull(Find("PlayButton"));

        Type("click ForParentsButton", "wait 0.5");
        Assert.NotNull(WKParentalGate.Instance);
        // While the parental gate is open, escape does not quit. Once the gate has gone, the next
        // escape requests quitting.
        Escape();
        Assert.False(Host.QuitRequested);
        Type("wait 2");
        Escape();
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void PlayScreenHangsTheFourPiecesAndHintsFlyUntilItIsLeft()
    {
        StartMenu();
        Type("click PlayButton", "wait 1.5");
        // The four pieces are looked up by clone name. Their chapter types and colours are then
        // checked pairwise in this order.
        var pieces = new[] { "Square", "Triangle", "Circle", "Star" }.Select(n => Find(n + "(Clone)")).ToArray();
        Assert.Equal(new[] { ChapterButtonsType.forms, ChapterButtonsType.colors, ChapterButtonsType.numbers, ChapterButtonsType.rebuild },
            pieces.Select(p => p.GetComponent<MenuDraggerInfo>().Type));
        Assert.Equal(new[] { PuzzleElementSetup.ElementColor.blue, PuzzleElementSetup.ElementColor.orange, PuzzleElementSetup.ElementColor.green, PuzzleElementSetup.ElementColor.red },
            pieces.Select(p => p.GetComponent<PuzzleElement>().ElementSetup.color));
        // No hints exist right after the play screen appears. They appear after six idle seconds.
        Assert.Empty(Hints);

        Type("wait 6");
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<TouchHint>());
        int before = Hints.Count;
        // A tap on the 3D play button adds exactly one hint and plays its sound.
        Type("tap PlayButton3D");
        Assert.Equal(before + 1, Hints.Count);
        Assert.Contains("sound: Bing05", Log);

        // Leaving the play screen removes every hint, and none return even after another six
        // seconds.
        Type("click BackButton", "wait 0.5");
        Assert.Empty(Hints);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<TouchHint>());
        Type("wait 6");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<TouchHint>());
    }

    [Fact]
    public void APieceOnThePlayButtonStartsItsLastFreeChapterAndOnNothingGoesBack()
    {
        // Forms_2 is saved as the last forms chapter, yet Forms_1 is what loads, at stage 0.
        PlayerPrefs.SetString("_lastChapterForms", "Forms_2");
        StartMenu();
        // A piece dropped on the drawer plays PlacedIncorrectly, stays in the menu and keeps its
        // chapter type.
        Type("click PlayButton", "wait 1.5", "drag Square DrawerRight", "wait 2");
        Assert.Equal("LevelSelection", SceneManager.GetActiveScene().name);
        Assert.True(Logged("sound: PlacedIncorrectly"));
        Assert.Equal(ChapterButtonsType.forms, Find("Square(Clone)").GetComponent<MenuDraggerInfo>().Type);

        Type("drag Square PlayButton3D", "wait 3");
        Assert.Equal("Forms_1", SceneManager.GetActiveScene().name);
        Assert.Equal(0, LevelManager.Instance.CurrentStage);
    }

    [Fact]
    public void NoFreeChapterOfTheTypeReturnsToThePlayScreenWithThePaywall()
    {
        StartMenu();
        // Locking Numbers_1 leaves the circle's type with no free chapter.
        LevelManager.Instance.AddLockedChapter("Numbers_1");
        Type("click PlayButton", "wait 1.5", "drag Circle PlayButton3D", "wait 4");
        Assert.Equal("LevelSelection", SceneManager.GetActiveScene().name);
        Assert.True(Logged("There is no free level"));
        Assert.NotNull(Find("BackButton"));
        Assert.True(PaywallManager.Instance.Visible);
    }

    [Fact]
    public void ParentsAreaSwitchesChapterListsAndAHeldChapterStartsAtItsStage()
    {
        // Forms_1 is saved at stage 2, the stage the held button must start it at.
        PlayerPrefs.SetInt("Forms_1_currentStage", 2);
        StartMenu();
        Type("click PlayButton", "wait 1.5", "click ParentsButton", "wait 2.5");
        Assert.NotNull(Find("Forms_1_Button"));
        Type("click ColorsTab");
        Assert.NotNull(Find("Colors_2_Button"));
        Assert.Null(Find("Forms_1_Button"));

        // Holding a locked chapter opens the paywall instead of loading it.
        Type("hold Colors_2_Button 2", "wait 1");
        Assert.True(PaywallManager.Instance.Visible);
        Type("click PaywallExitButton", "wait 1", "click FormsTab", "hold Forms_1_Button 1");
        // After a one-second hold the hint reads "1" and the progress fill is between 0.6 and 0.7.
        // The later two-second hold starts the chapter.
        Assert.Equal("1", ChapterButton("Forms_1").Find("HoldHint").GetComponent<Text>().text);
        Assert.InRange(ChapterButton("Forms_1").Find("HoldProgress").GetComponent<Image>().fillAmount, 0.6f, 0.7f);
        Type("wait 1.5", "hold Forms_1_Button 2", "wait 2");
        Assert.Equal("Forms_1", SceneManager.GetActiveScene().name);
        Assert.Equal(2, LevelManager.Instance.CurrentStage);
    }

    [Fact]
    public void OnlyOneOfTwoHeldChapterButtonsFires()
    {
        // With the full version owned, both chapters are free. Only the first of the two
        // simultaneous holds may set the stage.
        StoreStandIn.MarkOwnedForTest("de.ralrenix.puzzle.full");
        StartMenu();
        Type("click PlayButton", "wait 1.5", "click ParentsButton", "wait 2.5");
        // Two fingers (the EventSystem stand-in has one pointer).
        Find("Forms_1_Button").GetComponent<ChapterContent>().OnPointerDown(null);
        Find("Forms_2_Button").GetComponent<ChapterContent>().OnPointerDown(null);
        Type("wait 4");
        // Exactly one "Setting CurrentStage At" line shows that the second hold did nothing.
        Assert.Single(Log, l => l.StartsWith("Setting CurrentStage At"));
        Assert.Equal("Forms_1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HeldResetDeletesTheProgressThatTheNextMenuShows()
    {
        PlayerPrefs.SetInt("Forms_1_currentStage", 2);
        PlayerPrefs.SetString("_lastChapterForms", "Forms_1");
        StartMenu();
        // A one-second hold is too short to reset. The two-second hold deletes both the stage and
        // the last-chapter key.
        Type("click PlayButton", "wait 1.5", "click ParentsButton", "wait 2.5", "hold ResetButton 1");
        Assert.True(PlayerPrefs.HasKey("Forms_1_currentStage"));
        Type("hold ResetButton 2");
        Assert.False(PlayerPrefs.HasKey("Forms_1_currentStage"));
        Assert.False(PlayerPrefs.HasKey("_lastChapterForms"));
        StartMenu();
        // A fresh menu shows no progress for the reset chapter.
        Assert.Equal(0f, ChapterButton("Forms_1").Find("Progress").GetComponent<Image>().fillAmount);
    }

    [Theory]
    [InlineData("no", false)]
    [InlineData("yes", true)]
    public void RatePromptFollowsTheRemoteSettingAndMoreAppsWaitsForTheSecondLaunch(string rate, bool prompted)
    {
        // Only the app-specific settings file is served. Its rate_app_enabled value decides
        // whether the rate prompt shows on this first start.
        using (new ConfigServer(new Dictionary<string, string> { [ConfigServer.AppFile] = "{\"promo\": \"yes\", \"parental_gate_version\": \"birth\", \"rate_app_enabled\": \"" + rate + "\"}" }))
        {
            StartMenu();
            Assert.Equal(prompted, Logged("RateBox: Shape Puzzle"));
            // The more-apps promo is looked up after a short delay, not at once. The first-launch
            // flag is stored as false.
            Assert.False(Logged("MoreApps: no promo to load"));
            Assert.Null(Find("MoreAppsButton"));
            Type("wait 1.5");
            Assert.True(Logged("MoreApps: no promo to load"));
            Assert.False(PlayerPrefsX.GetBool("FirstTimeLaunch", true));

            // The log is cleared so that only the second launch's lines count. On that launch the
            // more-apps button appears after about two seconds and leaves when play is clicked.
            Log.Clear();
            Host.LoadScene("LevelSelection");
            Host.Run(1.2f);
            Assert.True(Logged("MoreApps: no promo to load"));
            Type("wait 2");
            Assert.NotNull(Find("MoreAppsButton"));
            Type("click PlayButton", "wait 1");
            Assert.True(Logged("MoreApps: button out"));
        }
    }

    [Fact]
    public void LeavingAChapterReopensTheMenuOnThePlayScreen()
    {
        StartMenu();
        // The triangle starts Colors_1. Leaving it reopens the play screen, not the start screen,
        // with no paywall.
        Type("click PlayButton", "wait 1.5", "drag Triangle PlayButton3D", "wait 3");
        Assert.Equal("Colors_1", SceneManager.GetActiveScene().name);
        Type("click BackButton", "wait 3");
        Assert.Equal("LevelSelection", SceneManager.GetActiveScene().name);
        Assert.NotNull(Find("ParentsButton"));
        Assert.Null(Find("PlayButton"));
        Assert.False(PaywallManager.Instance.Visible);
    }

    // GetNextFreeChapterOfSameType through AutoLoadLastFormsChapter: forward from the saved chapter, then from the
    // start; the full version keeps the saved chapter.
    [Theory]
    [InlineData(false, "Forms_1", "Forms_1,Forms_2", "Forms_3")]
    [InlineData(false, "Forms_3", "Forms_3", "Forms_1")]
    [InlineData(true, "Forms_1", "Forms_1,Forms_2", "Forms_1")]
    public void ALockedSavedChapterIsSwappedForTheNextFreeOneOfItsType(bool full, string saved, string locked, string loaded)
    {
        // Row one: Forms_1 and Forms_2 are locked, so the search moves forward to Forms_3. Row
        // two: Forms_3 is locked with nothing after it, so the search restarts at Forms_1. Row
        // three: the full version keeps Forms_1 despite its lock.
        if (full)
        {
            StoreStandIn.MarkOwnedForTest("de.ralrenix.puzzle.full");
        }
        // The purchase controller is created and given half a second of frames before the chapter
        // table is set.
        _ = IAPController.Instance;
        Host.Run(0.5f);
        Chapters("Forms_1", "Forms_2", "Forms_3", "Colors_1");
        foreach (string name in locked.Split(','))
        {
            LevelManager.Instance.AddLockedChapter(name);
        }
        PlayerPrefs.SetString("_lastChapterForms", saved);
        LevelManager.Instance.AutoLoadLastFormsChapter();
        // One frame lets the requested scene load become the active scene.
        Host.Step();
        Assert.Equal(loaded, SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(false, "Forms_1", "LevelSelection", "Forms_2")]
    [InlineData(true, "Forms_1", "Forms_2", null)]
    [InlineData(false, "Colors_2", "LevelSelection", "Colors_1")]
    public void AutoLoadNextChapterLoadsABoughtChapterElseSavesItAndShowsThePaywall(bool full, string current, string scene, string saved)
    {
        if (full)
        {
            StoreStandIn.MarkOwnedForTest("de.ralrenix.puzzle.full");
        }
        Chapters("Forms_1", "Forms_2", "Colors_1", "Colors_2");
        LevelManager.Instance.AddLockedChapter("Forms_2");
        LevelManager.Instance.AddLockedChapter("Colors_2");
        _ = IAPController.Instance;
        Host.Run(0.5f);
        LevelManager.Instance.AutoLoadNextChapter(current);
        Host.Step();
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.Equal(saved != null, LevelManager.Instance.showPaywallAtSceneStart);
        if (saved != null)
        {
            // The key is _lastChapter plus the part before the underscore. For example, Colors_1
            // gives _lastChapterColors.
            Assert.Equal(saved, PlayerPrefs.GetString("_lastChapter" + saved.Split('_')[0]));
        }
    }

    [Theory]
    [InlineData("Forms_2", "_lastChapterForms")]
    [InlineData("Colors_1", "_lastChapterColors")]
    [InlineData("Numbers_3", "_lastChapterNumbers")]
    [InlineData("Rebuild_1", "_lastChapterRebuild")]
    public void SaveCurrentChapterWritesOnlyTheKeyOfItsType(string chapter, string key)
    {
        LevelManager.Instance.SaveCurrentChapter(chapter);
        foreach (string k in new[] { "_lastChapterForms", "_lastChapterColors", "_lastChapterNumbers", "_lastChapterRebuild" })
        {
            // Keys that were never written read as an empty string.
            Assert.Equal(k == key ? chapter : "", PlayerPrefs.GetString(k));
        }
    }

    [Fact]
    public void ChapterButtonsShowSavedProgressFinishedAndPaidState()
    {
        // Stage 2 shows a 0.4 fill (2/5) and stage 5 shows a full one, so these chapters show
        // stage divided by 5.
        PlayerPrefs.SetInt("Forms_1_currentStage", 2);
        PlayerPrefs.SetInt("Colors_1_currentStage", 5);
        PlayerPrefs.SetInt("Colors_1_onceFinished", 1);
        PlayerPrefs.SetInt("Forms_2_paid", 1);
        StartMenu();
        Transform forms1 = ChapterButton("Forms_1"), colors1 = ChapterButton("Colors_1");
        Assert.Equal(0.4f, forms1.Find("Progress").GetComponent<Image>().fillAmount, 3);
        Assert.False(forms1.Find("Finished").gameObject.activeSelf);
        Assert.Equal(1f, colors1.Find("Progress").GetComponent<Image>().fillAmount);
        Assert.True(colors1.Find("Finished").gameObject.activeSelf);
        Assert.True(colors1.Find("OnceFinished").gameObject.activeSelf);
        // A paid flag clears a chapter's lock, while Colors_2, not paid, keeps its lock.
        Assert.False(ChapterButton("Forms_2").Find("Lock").gameObject.activeSelf);
        Assert.True(ChapterButton("Colors_2").Find("Lock").gameObject.activeSelf);
    }

    [Fact]
    public void AFreedHintSlotIsTheOneItsPieceHolds()
    {
        StartMenu();
        Type("click PlayButton", "wait 1");
        MenuManager menu = MenuManager.Instance;
        // Five requests fill only the four hint slots, each position 0 to 3 exactly once.
        for (int i = 0; i < 5; i++)
        {
            menu.CreateAndStartNewHintObject();
        }
        Assert.Equal(new[] { 0, 1, 2, 3 }, Hints.Select(Pos).OrderBy(p => p));
        for (int i = 0; i < 8; i++)
        {
            // Destroying a hint and asking for a new one reuses the freed position. Eight rounds
            // over i % 4 free each slot twice.
            GameObject hint = Hints[i % 4];
            int pos = Pos(hint);
            hint.GetComponent<TouchHint>().DestroyMe();
            menu.CreateAndStartNewHintObject();
            Assert.Equal(pos, Pos(Hints.Last()));
            Assert.Equal(4, Hints.Select(Pos).Distinct().Count());
        }
    }

    /// <summary>
    /// This is MenuManager's own hint list, read by name, so it reflects every later change.
    /// </summary>
    private static List<GameObject> Hints
    {
        get { return (List<GameObject>)Build.Get(MenuManager.Instance, "currentHintObjects"); }
    }

    private static int Pos(GameObject hint)
    {
        return (int)Build.Get(hint.GetComponent<TouchHint>(), "pos");
    }

    private static Transform ChapterButton(string chapter)
    {
        return MenuManager.Instance.chapterButtons.transform.Find("ChapterScroll/ChapterGrid/" + chapter + "_Button");
    }

    // Escape as a player gives it: once the menu's elements rest (MenuManager ignores it while they move).
    private static void Escape()
    {
        MenuManager m = MenuManager.Instance;
        // Steps at most 300 frames while any of the four elements is tweening. After that the
        // escape is sent anyway.
        for (int i = 0; i < 300 && new[] { m.title, m.PlayButton, m.backToStartScreen, m.backToPlayButton }.Any(g => DOTween.IsTweening(g.transform)); i++)
        {
            Host.Step();
        }
        Type("key escape");
    }

    // A chapter table of its own for LevelManager, each chapter (and the menu) an empty scene.
    private static void Chapters(params string[] names)
    {
        // Gives each chapter five stages. Each chapter and the menu are registered with empty
        // builders, so loading one only switches the active scene name.
        LevelManager.Instance.AllChaptersInOrder = names;
        LevelManager.Instance.MaxStageCounts = names.Select(n => 5).ToArray();
        foreach (string name in names.Append("LevelSelection"))
        {
            Host.RegisterScene(name, () => { });
        }
    }
}

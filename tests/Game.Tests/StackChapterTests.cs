// Issue 4: the stack chapters (forms, colors, numbers) played in their host scenes, and the rules they rest on.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;
using Shape = PuzzleElementSetup.ElementShape;

public class StackChapterTests : GameTest
{
    /// <summary>
    /// Shortcut to the scene's singleton; every helper reads live state through it, so it always
    /// reflects the chapter scene loaded last.
    /// </summary>
    static PuzzleSceneManager Psm => PuzzleSceneManager.Instance;

    // The stage's templates and the pieces hanging in the drawer.
    static PuzzleElement[] StagePieces() => Psm.GetCurrentStageObjects().Select(g => g.GetComponent<PuzzleElement>()).Where(p => p.IsTemplate).ToArray();
    /// <summary>
    /// Finds the active pieces anywhere below the drawer, including those nested under ropes,
    /// because GetComponentsInChildren searches all descendants.
    /// </summary>
    static PuzzleElement[] Hanging() => Psm.elementDrawer.GetComponentsInChildren<PuzzleElement>();

    // The host's name for an object: NAME#N, the Nth active object so named.
    static string Ref(Component c)
    {
        // Counts only active objects with the same name, and the +1 makes the index 1-based: the
        // third active "Square" becomes "Square#3", while an object missing from the list would
        // give "#0".
        return c.name + "#" + (Host.AllActive().Where(g => g.name == c.name).ToList().IndexOf(c.gameObject) + 1);
    }

    // Starts a chapter scene at a stage, as the menu does (LevelManager.LoadChapterAtStage).
    static void Chapter(string scene, int stage = 0)
    {
        // The fixed seed makes generated stages and drawer contents repeat from run to run; it is
        // set before the load so the scene's first generation uses it.
        UnityEngine.Random.InitState(7);
        // The stage is written before the load, so the scene can pick it up as it starts.
        LevelManager.Instance.CurrentStage = stage;
        Host.LoadScene(scene);
    }

    // Drags a hanging piece onto a stage piece it equals; returns the piece dragged.
    static PuzzleElement MatchOne()
    {
        // Pairs each hanging piece with each stage template that still takes matches and equals
        // it, in drawer order; First throws if no pair exists, for example when the drawer holds
        // only wrong pieces.
        var pair = Hanging().SelectMany(d => StagePieces().Where(s => s.MatchCount > 0 && Psm.AreElementsEqual(d, s)).Select(s => (d, s))).First();
        // The wait lets the drop and its counting finish before the caller reads state again.
        Type("drag " + Ref(pair.d) + " " + Ref(pair.s), "wait 0.5");
        return pair.d;
    }

    /// <summary>
    /// Matches until the stage number changes; since MatchOne throws when no pair is left, a stage
    /// that cannot advance fails instead of looping forever.
    /// </summary>
    static void FinishStage()
    {
        int stage = Psm.CurrentStage;
        while (Psm.CurrentStage == stage)
        {
            MatchOne();
        }
    }

    [Fact]
    public void StageIsGeneratedFromTheRulesetOntoTheStageAndIntoTheDrawer()
    {
        Chapter("Numbers_1");
        Type("wait 2");
        var ruleset = Psm.GetComponent<ChapterRuleset>();
        var stage = StagePieces();
        Assert.NotEmpty(stage);
        Assert.All(stage, p => Assert.Equal(ruleset.MatchCount, p.MatchCount));
        Assert.Equal(5, Psm.StageCount);
        // Elements left is the number of drops still needed: a match count of 2 with three stage
        // elements gives 6.
        Assert.Equal(ruleset.MatchCount * ruleset.stageElements.Count, Psm.Elementsleft);
        Assert.Contains(Hanging(), d => stage.Any(s => Psm.AreElementsEqual(d, s)));
        // Dots are counted among every SpriteRenderer below the piece, so a piece with number 3
        // needs exactly three renderers named Dot….
        Assert.All(stage.Concat(Hanging()), p => Assert.Equal(p.Number, p.GetComponentsInChildren<SpriteRenderer>().Count(r => r.name.StartsWith("Dot"))));
    }

    [Fact]
    public void AMatchIsCountedAndRefillsTheRopeAWrongDropFliesBackTheLastMatchStartsTheNextStage()
    {
        Chapter("Forms_2");
        Type("wait 3");
        var stage = StagePieces();
        // Kept so that, after the stage ends, the whole old stage object can be checked for
        // destruction.
        GameObject oldStage = stage[0].transform.parent.gameObject;
        // The first hanging piece paired with a template it does not equal; this pair becomes the
        // wrong drop.
        var (wrong, other) = Hanging().SelectMany(d => stage.Where(s => !Psm.AreElementsEqual(d, s)).Select(s => (d, s))).First();
        // The rope is taken before the drop because the dragged piece is gone afterwards.
        var rope = wrong.relatedElementAttachmentHelper;
        int left = Psm.Elementsleft;
        Type("drag " + Ref(wrong) + " " + Ref(other), "wait 1.5");
        // Unity's overloaded == reads true for a destroyed object, so the dropped piece itself has
        // been removed; the next line reads its setup through the managed reference and expects
        // the rope to hold an equal piece again.
        Assert.True(wrong == null);
        Assert.True(Psm.AreElementsEqual(wrong.ElementSetup, rope.GetComponentInChildren<PuzzleElement>().ElementSetup));
        Assert.Equal(left, Psm.Elementsleft);
        Assert.Contains("sound: PlacedIncorrectly", Log);

        var matched = MatchOne();
        Assert.Equal(left - 1, Psm.Elementsleft);
        // A refilled rope holds a different piece from the one just matched, not the matched piece
        // reattached.
        var refill = matched.relatedElementAttachmentHelper.GetComponentInChildren<PuzzleElement>();
        Assert.True(refill != null && refill != matched);
        // Stops one match short so the sound that plays before the final match can be checked.
        while (Psm.Elementsleft > 1)
        {
            MatchOne();
        }
        Assert.Contains("sound: Bing02", Log);
        MatchOne();
        Type("wait 2.5");
        // Progress is saved under the chapter name plus "_currentStage"; finishing stage 0 stores
        // 1.
        Assert.Equal(1, PlayerPrefs.GetInt("Forms_2_currentStage"));
        Assert.True(oldStage == null);
        Assert.NotEmpty(StagePieces());
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheLastStageEndsTheChapterAndLoadsTheNextOrTheMenuWithThePaywall(bool full)
    {
        // Marking the full product as owned selects the buyer path: Forms_2 starting at stage
        // index 9 instead of Forms_1 at index 4, each treated here as the chapter's last stage.
        if (full)
        {
            StoreStandIn.MarkOwnedForTest("de.ralrenix.puzzle.full");
        }
        StartMenu();
        string chapter = full ? "Forms_2" : "Forms_1";
        Chapter(chapter, full ? 9 : 4);
        Type("wait 3");
        FinishStage();
        Type("wait 5");
        Assert.Contains("Finishing Chapter", Log);
        // The finish is recorded under the chapter name plus "_onceFinished".
        Assert.Equal(1, PlayerPrefs.GetInt(chapter + "_onceFinished"));
        if (!full)
        {
            Assert.Equal("LevelSelection", SceneManager.GetActiveScene().name);
            Type("wait 1");
            Assert.True(PaywallManager.Instance.Visible);
            Assert.Equal("Forms_2", PlayerPrefs.GetString("_lastChapterForms"));
            return;
        }
        // Forms to colors: the crate brings the colors piece first.
        var gift = UnityEngine.Object.FindObjectOfType<AchievementCanvas>().GetComponentInChildren<PuzzleElement>(true);
        Assert.Equal(PuzzleElementSetup.ElementColor.orange, gift.Color);
        // The scene stays on the finished chapter until the gift box is tapped, and only then
        // moves to Colors_1.
        Assert.Equal(chapter, SceneManager.GetActiveScene().name);
        Type("tap GiftBox", "wait 2.5");
        Assert.Equal("Colors_1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EveryFifthStageGiftsALockedShapeInTheCrateAndSavesIt()
    {
        Chapter("Forms_1");
        // One stage more than the chapter's five, so that a fifth stage follows the first one.
        Build.Set(Psm.GetComponent<ChapterRuleset>(), "forceStageSize", 6);
        Type("wait 3");
        // Five finished stages, with a pause after each for the transition, lead up to the crate.
        for (int i = 0; i < 5; i++)
        {
            FinishStage();
            Type("wait 2.5");
        }
        var canvas = UnityEngine.Object.FindObjectOfType<AchievementCanvas>();
        Assert.NotNull(canvas);
        Assert.Equal(Shape.bridge, canvas.GetComponentInChildren<PuzzleElement>(true).Shape);
        // Bridge is appended after the five shapes already unlocked, each name ended by ';', and
        // it leaves the locked list at once.
        Assert.Equal("square;triangle;ring;star;cube;bridge;", PlayerPrefs.GetString("_unlockedShapes"));
        Assert.DoesNotContain(Shape.bridge, LevelManager.Instance.LockedShapes);
        // The stage's template parent is hidden while the crate shows and comes back once the box
        // is tapped.
        Assert.False(Psm.PuzzleTemplateParent.gameObject.activeSelf);

        Type("tap GiftBox", "wait 3");
        Assert.Null(UnityEngine.Object.FindObjectOfType<AchievementCanvas>());
        Assert.True(Psm.PuzzleTemplateParent.gameObject.activeSelf);
        // The stage that follows the gift starts with the gifted shape as its first template and
        // has walls under the stage parent.
        Assert.Equal(Shape.bridge, StagePieces()[0].Shape);
        Assert.NotEmpty(Psm.PuzzleTemplateParent.GetComponentsInChildren<Wall>());
    }

    [Theory]
    [InlineData("click BackButton")]
    [InlineData("key escape")]
    public void TheBackButtonAndEscapeLeaveTheChapterForThePlayScreen(string command)
    {
        Chapter("Colors_1");
        Type("wait 2", command, "wait 2");
        Assert.Equal("LevelSelection", SceneManager.GetActiveScene().name);
        Type("wait 2");
        // Back on LevelSelection, the parents button shows and the play button does not.
        Assert.NotNull(Find("ParentsButton"));
        Assert.Null(Find("PlayButton"));
    }

    // The tapped piece is set off the stage's axis (x and z not 0), which a non-turnable stage must ignore too.
    [Theory]
    [InlineData("Forms_1", false)]
    [InlineData("Forms_2", true)]
    public void SwipesAndTapsTurnOnlyATurnableStage(string chapter, bool turnable)
    {
        Chapter(chapter);
        Type("wait 3");
        Transform stage = Psm.PuzzleTemplateParent;
        // The rotation is sampled before the swipe; only a change of more than 5 degrees counts as
        // turned.
        Quaternion before = stage.rotation;
        Type("swipe StageSwipeArea 300", "wait 1");
        Assert.Equal(turnable, Quaternion.Angle(before, stage.rotation) > 5f);

        // The leftmost template is chosen so the tapped piece starts away from x = 0.
        var piece = StagePieces().OrderBy(p => p.transform.position.x).First();
        Vector3 at = piece.transform.position;
        Type("tap " + Ref(piece), "wait 2");
        if (turnable)
        {
            // A turnable stage turns the tapped piece to the front: x within 0.1 of 0 and z below
            // 0. A fixed stage must leave it exactly where it was.
            Assert.InRange(piece.transform.position.x, -0.1f, 0.1f);
            Assert.True(piece.transform.position.z < 0);
        }
        else
        {
            Assert.Equal(at, piece.transform.position);
        }
    }

    // Rules: each difficulty's stage (distinct stage pieces, each with its match count of drag pieces, a wrong piece,
    // the default stage count; numbers within maxCountTo), over many generated stages.
    [Theory]
    [InlineData("Forms_1", 0, 1, 5)]
    [InlineData("Colors_1", 1, 2, 7)]
    [InlineData("Numbers_1", 1, 2, 7)]
    [InlineData("Colors_2", 2, 2, 7)]
    [InlineData("Forms_2", 3, 3, 9)]
    public void EachDifficultyGeneratesItsStage(string chapter, int difficulty, int matchCount, int stageCount)
    {
        Chapter(chapter);
        var ruleset = Psm.GetComponent<ChapterRuleset>();
        // The Difficulty enum is nested and non-public, so it is looked up by reflection and built
        // from the row's integer.
        Build.Set(ruleset, "difficulty", Enum.ToObject(typeof(ChapterRuleset).GetNestedType("Difficulty", BindingFlags.NonPublic), difficulty));
        Build.Set(ruleset, "forceStageSize", -1);
        // Read after the difficulty is set; it serves as the upper bound for numbers pieces.
        int maxCountTo = (int)Build.Get(ruleset, "maxCountTo");
        Type("wait 0.1");
        // Fifty generations per row cover the random variety; the seed was fixed when the chapter
        // loaded.
        for (int i = 0; i < 50; i++)
        {
            ruleset.Generate();
            var stage = ruleset.stageElements;
            var drag = ruleset.dragElements;
            Assert.Equal(matchCount, ruleset.MatchCount);
            Assert.Equal(stageCount, Psm.StageCount);
            // At least one drag element is not among the stage elements; this is the wrong piece.
            Assert.Contains(drag, d => !stage.Contains(d));
            if (Psm.Elementsleft == 1 && difficulty >= 2)
            {
                continue;   // Hard and Unfair sometimes make a stage of a single match.
            }
            // Distinct stage pieces number difficulty + 1. For example, Forms_2 at 3 needs 4
            // distinct pieces, and with match count 3 that gives 12 elements left.
            Assert.Equal(difficulty + 1, stage.Distinct().Count());
            Assert.Equal(stage.Count * matchCount, Psm.Elementsleft);
            Assert.All(stage, s => Assert.True(drag.Count(d => d.Equals(s)) >= matchCount));
            // Numbers chapters keep each value between 1 and maxCountTo; every other chapter keeps
            // value 0.
            Assert.All(stage.Concat(drag), e => Assert.InRange(e.value, chapter.StartsWith("Numbers") ? 1 : 0, chapter.StartsWith("Numbers") ? maxCountTo : 0));
        }
    }

    // The ruleset's set stages: the last numbers piece copying the first (none on Easy's single piece), a forced shape
    // whose wrong pieces are its relatives, and extra pieces asked for between stages, which leave the chapter's
    // all-forms-equal rule in force.
    [Fact]
    public void LastNumbersForcedAndExtraPiecesKeepTheirRules()
    {
        Chapter("Numbers_1");
        var ruleset = Psm.GetComponent<ChapterRuleset>();
        // Set before the scene's first generation, which on the default difficulty yields a single
        // stage element.
        Build.Set(ruleset, "lastNumbersStage", true);
        Type("wait 0.1");
        Assert.Single(ruleset.stageElements);

        // Difficulty 1 gives two stage pieces, so the last can copy the first's shape and colour
        // while differing in size or value.
        Build.Set(ruleset, "difficulty", Enum.ToObject(typeof(ChapterRuleset).GetNestedType("Difficulty", BindingFlags.NonPublic), 1));
        ruleset.Generate();
        var (first, last) = (ruleset.stageElements[0], ruleset.stageElements[1]);
        Assert.Equal((first.shape, first.color), (last.shape, last.color));
        Assert.NotEqual((first.size, first.value), (last.size, last.value));

        Build.Set(ruleset, "lastNumbersStage", false);
        // A heart forced at the current stage with relatives must, on each of ten generations,
        // leave heart as the only stage shape, with exactly match-count equal drag pieces.
        ruleset.shapeForceList.Add(new ChapterRuleset.ForceElementShapeAt { stageNumber = Psm.CurrentStage, matchShape = Shape.heart, tryToGenRelatives = true });
        for (int i = 0; i < 10; i++)
        {
            ruleset.Generate();
            Assert.Equal(new[] { Shape.heart }, ruleset.stageElements.Select(e => e.shape));
            Assert.Equal(ruleset.MatchCount, ruleset.dragElements.Count(d => d.Equals(ruleset.stageElements[0])));
        }

        ruleset.shapeForceList.Clear();
        // Two extra drag elements are requested from the current stage objects; the next
        // generation must still keep one shape across the stage.
        ruleset.GetAdditionalDragElements(StagePieces().Select(p => p.gameObject).ToList(), 2);
        ruleset.Generate();
        Assert.Single(ruleset.stageElements.Select(e => e.shape).Distinct());
    }

    // A second match while the first one's pop is still running leaves the piece at its size.
    [Fact]
    public void QuickMatchesPopAPieceBackToItsSize()
    {
        Chapter("Forms_1");
        Type("wait 3");
        var piece = StagePieces()[0];
        Vector3 scale = piece.transform.localScale;
        // The second call lands 0.05 s into the first pop; a second later the scale must equal the
        // original exactly.
        piece.ElementCasualMatch();
        Type("wait 0.05");
        piece.ElementCasualMatch();
        Type("wait 1");
        Assert.Equal(scale, piece.transform.localScale);
    }

    [Theory]
    [InlineData(Shape.square, PuzzleElementSetup.ElementColor.blue, PuzzleElementSetup.ElementSize.casual, 2, true)]
    [InlineData(Shape.star, PuzzleElementSetup.ElementColor.blue, PuzzleElementSetup.ElementSize.casual, 2, false)]
    [InlineData(Shape.square, PuzzleElementSetup.ElementColor.red, PuzzleElementSetup.ElementSize.casual, 2, false)]
    [InlineData(Shape.square, PuzzleElementSetup.ElementColor.blue, PuzzleElementSetup.ElementSize.small, 2, false)]
    [InlineData(Shape.square, PuzzleElementSetup.ElementColor.blue, PuzzleElementSetup.ElementSize.casual, 3, false)]
    public void PiecesAreEqualOnlyInShapeColourSizeAndNumber(Shape shape, PuzzleElementSetup.ElementColor color, PuzzleElementSetup.ElementSize size, int number, bool equal)
    {
        Chapter("Numbers_1");
        // The chapter is loaded only so the manager exists; each row changes one field of the
        // reference setup, and only the unchanged row is equal.
        var a = new PuzzleElementSetup { shape = Shape.square, color = PuzzleElementSetup.ElementColor.blue, size = PuzzleElementSetup.ElementSize.casual, number = 2 };
        var b = new PuzzleElementSetup { shape = shape, color = color, size = size, number = number };
        Assert.Equal(equal, Psm.AreElementsEqual(a, b));
    }

    // A drop on a template whose matches are used up (a piece just leaving the stage) is sorted out, not counted.
    [Fact]
    public void AMatchOnAUsedUpPieceIsSortedOutUncounted()
    {
        Chapter("Forms_1");
        Type("wait 3");
        var stage = StagePieces();
        int left = Psm.Elementsleft;
        // A match count of 0 marks the template as used up; the hanging piece is then added
        // directly, without a drag.
        stage[0].MatchCount = 0;
        stage[0].AddMatchingElement(Hanging()[0].gameObject);
        Type("wait 1");
        Assert.Contains("Sorting out", Log);
        Assert.Equal(left, Psm.Elementsleft);
        // No stage progress may be saved for the uncounted drop.
        Assert.False(PlayerPrefs.HasKey("Forms_1_currentStage"));
    }

    // The free gift comes once, at the fifth counted stage; a buyer gets every fifth.
    [Theory]
    [InlineData(false, new[] { 5 })]
    [InlineData(true, new[] { 5, 10 })]
    public void EveryFifthStageIsAnAchievementStageForBuyersTheFreeGiftOnlyOnce(bool full, int[] expected)
    {
        if (full)
        {
            StoreStandIn.MarkOwnedForTest("de.ralrenix.puzzle.full");
        }
        // Reading the instance creates the store controller, and half a second of run time lets
        // the purchase state settle before achievements are set up.
        _ = IAPController.Instance;
        Host.Run(0.5f);
        LevelManager.Instance.SetupAchievements();
        // The lambda ignores n and calls IsAchievementStage once per stage from 1 to 12, so each
        // call counts one stage; the result lists the calls that reported true.
        Assert.Equal(expected, Enumerable.Range(1, 12).Where(n => LevelManager.Instance.IsAchievementStage()).ToArray());
    }

    [Fact]
    public void UnlockedShapesAreSavedAsNamesEachEndedBySemicolon()
    {
        // The saved list already unlocks heart, so after setup bridge is the first locked shape;
        // unlocking it appends "bridge;".
        PlayerPrefs.SetString("_unlockedShapes", "square;triangle;ring;star;cube;heart;");
        LevelManager.Instance.SetupAchievements();
        Assert.DoesNotContain(Shape.heart, LevelManager.Instance.LockedShapes);
        Assert.Equal(Shape.bridge, LevelManager.Instance.LockedShapes[0]);
        LevelManager.Instance.AddUnlockedShapes(Shape.bridge);
        Assert.Equal("square;triangle;ring;star;cube;heart;bridge;", PlayerPrefs.GetString("_unlockedShapes"));
    }
}

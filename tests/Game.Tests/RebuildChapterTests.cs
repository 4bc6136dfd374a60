// Issue 5: the rebuild chapters (a model rebuilt mini stage by mini stage) played in their host scenes, and the rules
// they rest on.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RebuildChapterTests : GameTest
{
    static PuzzleSceneManager Psm => PuzzleSceneManager.Instance;
    static PuzzleElement[] Hanging() => Psm.elementDrawer.GetComponentsInChildren<PuzzleElement>();
    static PuzzleElement Part(string name) => Find(name).GetComponent<PuzzleElement>();

    // The host's name for an object: NAME#N, the Nth active object so named.
    static string Ref(Component c)
    {
        return c.name + "#" + (Host.AllActive().Where(g => g.name == c.name).ToList().IndexOf(c.gameObject) + 1);
    }

    // Drags a hanging piece that equals the model part onto it.
    static void Place(string part)
    {
        var piece = Hanging().First(d => Psm.AreElementsEqual(d, Part(part)));
        Type("drag " + Ref(piece) + " " + part, "wait 1");
    }

    // An open part pulses its tint (StartRebuildIndicatorAnimation); a built one is solid.
    static bool Pulsing(string part)
    {
        var material = Find(part).GetComponentInChildren<MeshRenderer>().material;
        Color before = material.GetColor("_LightTint");
        Type("wait 0.3");
        return material.GetColor("_LightTint") != before;
    }

    [Fact]
    public void TheModelIsRebuiltMiniStageByMiniStageToTheChaptersEnd()
    {
        UnityEngine.Random.InitState(5);
        StartMenu();
        Type("click PlayButton", "wait 2", "drag Star PlayButton3D", "wait 5");
        Assert.Equal("Rebuild_1", SceneManager.GetActiveScene().name);
        Assert.NotNull(Find("Door"));
        Assert.Null(Find("Roof"));
        Assert.InRange(Hanging().Length, 3, 4);
        Assert.True(Pulsing("Door"));
        Assert.Equal(new Color(0, 0, 0, 0), PuzzleElementFactory.Instance.RebuildMaterial3D.GetColor("_LightTint"));
        Log.Clear();

        var wall = Hanging().First(d => Psm.AreElementsEqual(d, Part("WallLeft")));
        var rope = wall.relatedElementAttachmentHelper;
        Type("drag " + Ref(wall) + " Door", "wait 2");
        Assert.True(wall == null);
        Assert.True(Psm.AreElementsEqual(wall.ElementSetup, rope.GetComponentInChildren<PuzzleElement>().ElementSetup));
        Assert.DoesNotContain(new[] { "WallLeft", "WallRight", "Door" }, p => Part(p).RebuildDone);
        Place("WallLeft");
        Assert.True(Part("WallLeft").RebuildDone);
        Assert.Contains("matches", Log);
        Place("WallRight");
        Place("Door");
        Assert.False(Pulsing("Door"));
        Assert.Contains("Next Mini Stage", Log);
        Type("wait 1");
        Assert.NotNull(Find("Roof"));
        Place("Roof");
        Place("Chimney");
        Type("wait 6");
        Assert.Contains("Saving Stage Value: 1", Log);
        Assert.Equal(1, PlayerPrefs.GetInt("Rebuild_1_onceFinished"));
        Assert.Equal("LevelSelection", SceneManager.GetActiveScene().name);
        Assert.True(PaywallManager.Instance.Visible);

        // The parents' chapter list shows the chapter finished.
        Type("click PaywallExitButton", "wait 1", "click ParentsButton", "wait 2.5", "click RebuildTab", "wait 1");
        Assert.True(Find("Rebuild_1_Button").transform.Find("Finished").gameObject.activeSelf);
    }

    // Rebuild_2's robot: legs, then body and arms, then head and hat; each mini stage's drag pieces are its parts'
    // setups with their parents' scale (at most 1.5 long) and turn, then up to three extras of another shape or colour.
    [Fact]
    public void MiniStageDataGroupsThePartsByIndexAndAddsExtras()
    {
        UnityEngine.Random.InitState(3);
        Host.LoadScene("Rebuild_2");
        Type("wait 1");
        var infos = Object.FindObjectOfType<RebuildStage>().GetMiniStageData();
        Assert.Equal(3, Psm.AllMiniStagesCount);
        Assert.Equal(new[] { "LegLeft,LegRight", "Body,ArmLeft,ArmRight", "Head,Hat" }, infos.Select(i => string.Join(",", i.rebuildObjects.Select(o => o.name))));
        foreach (var info in infos)
        {
            var parts = info.rebuildObjects.Select(o => o.GetComponent<PuzzleElement>()).ToArray();
            Assert.All(parts, p => Assert.False(p.gameObject.activeSelf));
            Assert.Equal(parts.Select(p => p.ElementSetup), info.dragElementSetups.Take(parts.Length));
            Assert.Equal(parts.Select(p => Vector3.ClampMagnitude(p.transform.parent.localScale, 1.5f)), info.dragElementScalings.Take(parts.Length));
            Assert.Equal(parts.Select(p => p.transform.parent.rotation), info.dragElementRotations.Take(parts.Length));
            var extras = info.dragElementSetups.Skip(parts.Length).ToArray();
            Assert.InRange(extras.Length, 0, System.Math.Min(3, parts.Length));
            Assert.All(extras, e => Assert.DoesNotContain(parts, p => Psm.AreElementsEqual(p.ElementSetup, e)));
            Assert.Equal(info.dragElementSetups.Length, info.dragElementScalings.Length);
        }
    }

    // A dropped piece is built into the first part near it that equals it, is not built yet and is a rebuild part;
    // with none it flies back to its rope.
    [Theory]
    [InlineData("Door,WallLeft", "WallLeft")]
    [InlineData("WallLeft,WallRight", "WallRight")]
    [InlineData("ModelGround", null)]
    [InlineData("", null)]
    public void ADropIsBuiltIntoTheFirstEqualOpenRebuildPart(string near, string built)
    {
        UnityEngine.Random.InitState(5);
        Host.LoadScene("Rebuild_1");
        Type("wait 2");
        Part("WallLeft").RebuildDone = near.StartsWith("WallLeft");
        var piece = Hanging().First(d => Psm.AreElementsEqual(d, Part("WallRight")));
        Part("ModelGround").ElementSetup = new PuzzleElementSetup(piece.ElementSetup);
        var rope = piece.relatedElementAttachmentHelper;
        Psm.AddMatchGroup(near.Split(',', System.StringSplitOptions.RemoveEmptyEntries).Select(Part).ToArray(), piece);
        Type("wait 2");
        Assert.True(piece == null);
        var parts = new[] { "WallLeft", "WallRight", "Door", "ModelGround" }.Where(n => n != "WallLeft" || !near.StartsWith("WallLeft"));
        Assert.Equal(built == null ? new string[0] : new[] { built }, parts.Where(n => Part(n).RebuildDone));
        if (built == null)
        {
            Assert.True(Psm.AreElementsEqual(piece.ElementSetup, rope.GetComponentInChildren<PuzzleElement>().ElementSetup));
        }
    }
}

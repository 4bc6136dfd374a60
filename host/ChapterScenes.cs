// The chapter scenes as the Unity editor would have serialized them (blank placeholder art): the stack chapters
// (forms, colors, numbers) whose stages ChapterRuleset generates, and the rebuild chapters whose model is one puzzle
// set (a RebuildStage template prefab). Geometry as in the menu scene (Build.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DynamicShadowProjector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using B = global::Build;
using Shape = PuzzleElementSetup.ElementShape;
using Col = PuzzleElementSetup.ElementColor;

public static class ChapterScenes
{
    public static void RegisterAll()
    {
        foreach (var type in new[] { ChapterButtonsType.forms, ChapterButtonsType.colors, ChapterButtonsType.numbers })
        {
            for (int i = 1; i <= 2; i++)
            {
                int difficulty = i;
                Host.RegisterScene(B.Capital(type) + "_" + i, () => Stack(type, difficulty));
            }
        }
        for (int i = 1; i <= 2; i++)
        {
            int n = i;
            Host.RegisterPrefab("Host/Rebuild_" + n + "_Model", () => Model(n));
            Host.RegisterScene("Rebuild_" + n, () => Rebuild(n));
        }
    }

    // Chapter difficulty 1 is Easy, 2 Medium; stage counts as the chapter table has them (5 per difficulty level).
    static void Stack(ChapterButtonsType type, int difficulty)
    {
        var psm = Common(PuzzleSceneManager.DraggingMode.stack, difficulty > 1, ruleset =>
        {
            B.Set(ruleset, "gameType", type);
            B.Set(ruleset, "difficulty", Enum.ToObject(typeof(ChapterRuleset).GetNestedType("Difficulty", BindingFlags.NonPublic), difficulty - 1));
            B.Set(ruleset, "wrongAmount", 1);
            B.Set(ruleset, "forceStageSize", 5 * difficulty);
            // Forms vary the shape, colors and numbers the colour, numbers also the count; sizes vary in all (the
            // numbers ruleset makes its wrong pieces by size).
            B.Set(ruleset, "allFormsEqual", type != ChapterButtonsType.forms);
            B.Set(ruleset, "allColorsEqual", type == ChapterButtonsType.forms);
            B.Set(ruleset, "maxCountTo", 3 + 2 * difficulty);
            ruleset.wallsChance = difficulty > 1 ? 3 : 0;
        });
        B.Set(psm, "puzzleSets", B.PuzzleSets(null, null));
    }

    static void Rebuild(int n)
    {
        var psm = Common(PuzzleSceneManager.DraggingMode.rebuild, true, null);
        B.Set(psm, "puzzleSets", B.PuzzleSets(Resources.Load<GameObject>("Host/Rebuild_" + n + "_Model"), new List<PuzzleElementSetup>()));
    }

    // Cameras, sounds, event system, stage parent and shadow, the UI (the UICanvas prefab with the stage swipe area),
    // PuzzleSceneManager (woken after the cameras, before the drawer that asks it for the dragging mode) and the drawer.
    static PuzzleSceneManager Common(PuzzleSceneManager.DraggingMode mode, bool turnable, Action<ChapterRuleset> ruleset)
    {
        // The stage camera turns around the centre through its pivot (CameraBehaviour.RotateAroundCenter); its glow
        // pre-pass camera is off on Android only.
        var stageCam = B.Cameras(B.Obj("StageCameraPivot").transform, out _);
        var profile = stageCam.gameObject.AddComponent<PostProcessingBehaviour>().profile;
        stageCam.gameObject.AddComponent<PPSettings_Android>();
        profile.antialiasing.enabled = profile.motionBlur.enabled = true;
        var glow = B.Obj("GlowPrePassCamera", stageCam.transform, typeof(Camera), typeof(DisableUnderCondition));
        glow.GetComponent<Camera>().fieldOfView = 40f;
        B.Set(glow.GetComponent<DisableUnderCondition>(), "ANDROID", true);
        var cameraBehaviour = stageCam.gameObject.AddComponent<CameraBehaviour>();
        B.Set(cameraBehaviour, "konfettiPrefab", Prefabs.Konfetti());
        B.Set(cameraBehaviour, "glowPrePassCamera", glow.GetComponent<Camera>());

        B.SceneSounds();
        B.Obj("EventSystem", null, typeof(EventSystem));

        var shadowPlane = B.At(B.Obj("ShadowPlane", null, typeof(ShadowPlaneBehaviour)), 0, -0.6f);
        var shadowCam = B.Obj("ShadowProjector", null, typeof(DrawTargetObject), typeof(ShadowTextureRenderer), typeof(ShadowCamSettings_Android));
        shadowCam.GetComponent<ShadowTextureRenderer>().mipLevel = 2;
        shadowCam.GetComponent<ShadowTextureRenderer>().blurSize = 3f;
        B.Set(shadowCam.GetComponent<ShadowCamSettings_Android>(), "shadowColor", new Color(0, 0, 0, 0.5f));
        var stageParent = B.Obj("StageParent");
        var confetti = UnityEngine.Object.Instantiate(Prefabs.ConfettiTrail(), new Vector3(0, 2f, -2f), Quaternion.identity);
        confetti.name = "WellDoneConfetti";

        var ui = UnityEngine.Object.Instantiate(Resources.Load<UICanvasHandler>("Singletons/UICanvas"));
        ui.name = "UICanvas";
        var swipe = B.Image("StageSwipeArea", ui.transform);
        swipe.color = Color.clear;
        swipe.transform.SetAsFirstSibling();
        var rotation = swipe.gameObject.AddComponent<StageRotation>();
        var metric = B.Image("RotMetric", swipe.transform).gameObject;
        B.Set(rotation, "rotMetric", metric);
        B.Set(rotation, "rotIndicator", B.Image("RotIndicator", metric.transform).gameObject);
        metric.SetActive(false);
        B.Set(ui, "stageRotation", rotation);

        var psmObject = B.Obj("PuzzleSceneManager", null, typeof(AutoSelectPuzzleManager));
        if (ruleset != null)
        {
            ruleset(psmObject.AddComponent<ChapterRuleset>());
        }
        var psm = psmObject.AddComponent<PuzzleSceneManager>();
        psm.draggingMode = mode;
        psm.puzzleTemplateParent = stageParent.transform;
        psm.UI = ui;
        psm.shadowCam = shadowCam.GetComponent<DrawTargetObject>();
        B.Set(psm, "shadowPlane", shadowPlane);
        B.Set(psm, "wellDoneConfetti", confetti);
        B.Set(psm, "stageTurnable", turnable);
        B.Set(psm, "objectTurnsStage", turnable);

        psm.elementDrawer = B.Drawer();
        // Each correct match hangs the next piece on the freed rope (wrong pieces stay hanging, so the drawer never empties).
        B.Set(psm.elementDrawer, "spawnInSets", false);
        return psm;
    }

    // One part of a model: mini stage, name, shape, colour, position, scale and turn of its parent.
    struct Part
    {
        public int mini; public string name; public Shape shape; public Col color; public Vector3 pos, scale; public float turn;
        public Part(int mini, string name, Shape shape, Col color, float x, float y, float s, float turn = 0f)
        {
            this.mini = mini; this.name = name; this.shape = shape; this.color = color; pos = new Vector3(x, y, 0); scale = Vector3.one * s; this.turn = turn;
        }
    }

    // Rebuild_1 a house in two mini stages, Rebuild_2 a robot in three.
    static readonly Part[][] Models =
    {
        new[]
        {
            new Part(0, "WallLeft", Shape.cube, Col.red, -0.8f, -0.1f, 0.9f), new Part(0, "WallRight", Shape.cube, Col.red, 0.8f, -0.1f, 0.9f),
            new Part(0, "Door", Shape.quader, Col.brown, 0f, -0.2f, 0.6f),
            new Part(1, "Roof", Shape.pyramide, Col.blue, 0f, 0.9f, 1.3f), new Part(1, "Chimney", Shape.cylinder, Col.black, 0.9f, 1.0f, 0.4f),
        },
        new[]
        {
            new Part(0, "LegLeft", Shape.cylinder, Col.blue, -0.5f, -0.3f, 0.6f), new Part(0, "LegRight", Shape.cylinder, Col.blue, 0.5f, -0.3f, 0.6f),
            new Part(1, "Body", Shape.cube, Col.orange, 0f, 0.5f, 1f), new Part(1, "ArmLeft", Shape.quader, Col.green, -0.9f, 0.5f, 0.5f, 90f),
            new Part(1, "ArmRight", Shape.quader, Col.green, 0.9f, 0.5f, 0.5f, 90f),
            new Part(2, "Head", Shape.cube, Col.toast, 0f, 1.25f, 0.6f), new Part(2, "Hat", Shape.cone, Col.violet, 0f, 1.7f, 0.4f),
        },
    };

    // The model prefab: a RebuildStage on the root, a grey ground piece (no rebuild object), and each part: a parent
    // giving scale and turn holding a stage piece marked isRebuild (its colour set by the RebuildStage entry).
    static GameObject Model(int n)
    {
        var root = B.Obj("Rebuild_" + n + "_Model");
        var stage = root.AddComponent<RebuildStage>();
        var ground = UnityEngine.Object.Instantiate(Prefabs.Piece(Shape.quader, true), root.transform);
        ground.name = "ModelGround";
        ground.transform.localPosition = new Vector3(0, -0.75f, 0);
        ground.transform.localScale = new Vector3(3f, 0.2f, 1.5f);
        ground.GetComponent<PuzzleElement>().ElementSetup = new PuzzleElementSetup { shape = Shape.quader, color = Col.white, size = PuzzleElementSetup.ElementSize.rebuild };
        stage.objects = Models[n - 1].Select(p =>
        {
            var parent = B.Obj(p.name + "Part", root.transform);
            parent.transform.localPosition = p.pos;
            parent.transform.localScale = p.scale;
            parent.transform.localRotation = Quaternion.Euler(0, 0, p.turn);
            var piece = UnityEngine.Object.Instantiate(Prefabs.Piece(p.shape, true), parent.transform);
            piece.name = p.name;
            var element = piece.GetComponent<PuzzleElement>();
            element.isRebuild = true;
            element.ElementSetup = new PuzzleElementSetup { shape = p.shape, size = PuzzleElementSetup.ElementSize.rebuild };
            return new RebuildStage.RebuildObject { miniStageIndex = p.mini, rebuildObject = piece, color = p.color };
        }).ToArray();
        return root;
    }
}

// The prefabs the game loads from Resources, and those the scenes reference, as the Unity editor would have
// serialized them (blank placeholder art). Built lazily as assets: they get no messages until instantiated.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using B = global::Build;
using Shape = PuzzleElementSetup.ElementShape;

public static class Prefabs
{
    const string RopeHolderPath = "Host/RopeHolder";
    const string ConfettiPath = "Host/ConfettiTrail";
    const string KonfettiPath = "Host/Konfetti";
    const string GroundPath = "Host/Ground";
    const string DecorationsPath = "Host/MenuDecorations";

    public static void RegisterAll()
    {
        Host.RegisterPrefab("Singletons/PuzzleElementFactory", BuildFactory);
        Host.RegisterPrefab("ralrenix/ParentalGate/WKParentalGate", BuildParentalGate);
        Host.RegisterPrefab("Singletons/UICanvas", BuildUICanvas);
        Host.RegisterPrefab("Singletons/SceneArranger", BuildSceneArranger);
        Host.RegisterPrefab("UI/AchievementCanvas", BuildAchievementCanvas);
        Host.RegisterPrefab("singletons/StageGenerator", BuildStageGenerator);
        Host.RegisterPrefab("Singletons/WK_WebView", BuildWebView);
        Host.RegisterPrefab(RopeHolderPath, BuildRopeHolder);
        Host.RegisterPrefab(ConfettiPath, BuildConfettiTrail);
        Host.RegisterPrefab(KonfettiPath, () => B.Obj("Konfetti", null, typeof(ParticleSystem)));
        Host.RegisterPrefab(GroundPath, () => Visual("Ground", null, "Ground"));
        Host.RegisterPrefab(DecorationsPath, BuildDecorations);
    }

    // PuzzleElementDrawer.ropeHolderPrefab.
    public static GameObject RopeHolder() { return Resources.Load<GameObject>(RopeHolderPath); }

    // The factory's confetti trail (PuzzleSceneManager.wellDoneConfetti may be an instance of it).
    public static GameObject ConfettiTrail() { return Resources.Load<GameObject>(ConfettiPath); }

    // CameraBehaviour.konfettiPrefab.
    public static GameObject Konfetti() { return Resources.Load<GameObject>(KonfettiPath); }

    // The menu scene's decorations, placed on its ShadowPlane (the ground beside the stage).
    public static GameObject Decorations() { return Resources.Load<GameObject>(DecorationsPath); }

    // The factory's drag or stage piece prefab of a shape, e.g. for a rebuild chapter's template.
    public static GameObject Piece(Shape shape, bool stage)
    {
        var factory = Resources.Load<PuzzleElementFactory>("Singletons/PuzzleElementFactory");
        return (GameObject)B.Get(factory, FieldName(shape) + (stage ? "Stage" : ""));
    }

    static string FieldName(Shape shape)
    {
        return (shape == Shape.pyramide ? "pyramid" : shape.ToString()) + "Element";
    }

    static Material Mat(string name) { return new Material(Shader.Find("Custom/" + name)) { name = name }; }

    static GameObject Visual(string name, Transform parent, string material)
    {
        var go = B.Obj(name, parent, typeof(MeshRenderer));
        go.GetComponent<MeshRenderer>().sharedMaterial = Mat(material);
        return go;
    }

    static void Layer(GameObject go, string layer)
    {
        go.layer = LayerMask.NameToLayer(layer);
        foreach (Transform child in go.transform)
        {
            Layer(child.gameObject, layer);
        }
    }

    // A trail: emits by the distance it moves.
    static GameObject BuildConfettiTrail()
    {
        var ps = B.Obj("ConfettiTrail").AddComponent<ParticleSystem>();
        var emission = ps.emission;
        emission.rateOverDistance = 20f;
        return ps.gameObject;
    }

    // ---- PuzzleElementFactory and its pieces ----

    static GameObject BuildFactory()
    {
        var f = B.Obj("PuzzleElementFactory").AddComponent<PuzzleElementFactory>();
        B.Set(f, "baseMaterial2D", Mat("Base2D"));
        B.Set(f, "baseMaterial3D", Mat("Base3D"));
        B.Set(f, "rebuildMaterial2D", Mat("Rebuild2D"));
        B.Set(f, "rebuildMaterial3D", Mat("Rebuild3D"));
        B.Set(f, "stageElementTexture", new Texture2D(4, 4) { name = "StageElementTexture" });
        B.Set(f, "dragElementTexture", new Texture2D(4, 4) { name = "DragElementTexture" });
        B.Set(f, "formsSprite", B.Sprite("FormsSprite"));
        B.Set(f, "colorsSprite", B.Sprite("ColorsSprite"));
        B.Set(f, "numbersSprite", B.Sprite("NumbersSprite"));
        B.Set(f, "rebuildSprite", B.Sprite("RebuildSprite"));
        B.Set(f, "singleDotSprite", B.Sprite("SingleDot"));
        B.Set(f, "confettiTrail", ConfettiTrail());
        B.Set(f, "lightGrey", new Color(0.9f, 0.9f, 0.9f));
        B.Set(f, "darkGrey", new Color(0.6f, 0.6f, 0.6f));
        B.Set(f, "lightGreyDarken", new Color(0.75f, 0.75f, 0.75f));
        B.Set(f, "darkGreyDarken", new Color(0.45f, 0.45f, 0.45f));
        B.Set(f, "ambientPowerDarken", 0.5f);
        // Bright and dark tone per colour key, in GetTwoColorsByColorKey's order (index 10 is unused).
        int[] rgb = { 0xF4F4F4, 0x2F7DE1, 0x35C6E8, 0x5CC83B, 0x9A6434, 0xF7941D, 0x8E55C9, 0xE8383D, 0xE9C16B, 0xF3C9A4, 0x9E9E9E, 0x333333 };
        f.materialColors = rgb.Select(c => new PuzzleElementFactory.TwoColors { bright = Rgb(c, 1f), dark = Rgb(c, 0.6f) }).ToList();
        foreach (Shape shape in Enum.GetValues(typeof(Shape)))
        {
            if (shape == Shape.random)
            {
                continue;
            }
            B.Set(f, FieldName(shape), BuildPiece(shape, false, f.GetMaterialtypeByFormID(shape), f.Is2DShape(shape)));
            B.Set(f, FieldName(shape) + "Stage", BuildPiece(shape, true, f.GetMaterialtypeByFormID(shape), f.Is2DShape(shape)));
        }
        return f.gameObject;
    }

    static Color Rgb(int c, float k)
    {
        return new Color((c >> 16 & 255) / 255f * k, (c >> 8 & 255) / 255f * k, (c & 255) / 255f * k);
    }

    // A piece: PuzzleElement and ElementNumbers on the root; child 0 the visual (the first MeshRenderer) holding the
    // number dots and the menu sprite; child 1 the leg the rope hangs from. Drag pieces (orthographic layer) hang on a
    // ConfigurableJoint and are hit on their visual's BoxCollider, the leg's collider being the rope anchor target;
    // stage pieces (perspective layer) are hit on their own BoxCollider, and a tap turns the stage to bring them to
    // the front (RotateObjectToFront).
    static GameObject BuildPiece(Shape shape, bool stage, Material material, bool flat)
    {
        var go = B.Obj(B.Capital(shape) + (stage ? "Stage" : ""));
        go.AddComponent<PuzzleElement>().ElementSetup = new PuzzleElementSetup { shape = shape };
        var numbers = go.AddComponent<ElementNumbers>();
        var size = new Vector3(1f, 1f, flat ? 0.3f : 1f);
        var visual = B.Obj("Visual", go.transform, typeof(MeshRenderer));
        visual.GetComponent<MeshRenderer>().sharedMaterial = material;
        var leg = B.At(B.Obj("Leg", go.transform), 0, 0.6f);
        var dots = B.At(B.Obj("Numbers", visual.transform), 0, 0, -size.z / 2f - 0.01f);
        B.Set(numbers, "dots", Enumerable.Range(1, 9).Select(i =>
        {
            var dot = B.At(B.Obj("Dot" + i, dots.transform, typeof(SpriteRenderer)), ((i - 1) % 3 - 1) * 0.25f, (1 - (i - 1) / 3) * 0.25f);
            dot.SetActive(false);
            return dot.GetComponent<SpriteRenderer>();
        }).ToArray());
        B.Set(numbers, "menuSprites", new[] { B.Obj("MenuSprite", dots.transform, typeof(SpriteRenderer)) });
        if (stage)
        {
            go.AddComponent<BoxCollider>().size = size;
            go.AddComponent<RotateObjectToFront>()._camSourceType = CamSourceType.perspective;
            Layer(go, "RaycastPerspective");
            return go;
        }
        go.AddComponent<Rigidbody>();
        go.AddComponent<ConfigurableJoint>();
        visual.AddComponent<BoxCollider>().size = size;
        leg.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        Layer(go, "RaycastOrthographic");
        Layer(leg, "RopeAnchorTarget");
        return go;
    }

    // The drawer's rope holder: the attachment helper on the root, the rope visual stretched down to the element
    // parent, which carries the rope joint (its limit the idle rope length) and the hanging piece.
    static GameObject BuildRopeHolder()
    {
        var go = B.Obj("RopeHolder");
        var helper = go.AddComponent<PuzzleElementAttachmentHelper>();
        var cylinder = Visual("Holder", go.transform, "Holder");
        var rope = Visual("Rope", go.transform, "Rope");
        var parent = B.At(B.Obj("ElementParent", go.transform), 0, -0.9f);
        parent.AddComponent<Rigidbody>().isKinematic = true;
        parent.AddComponent<ConfigurableJoint>().linearLimit = new SoftJointLimit { limit = 0.9f };
        B.Set(parent.AddComponent<RopeBehaviour>(), "ropeVisuals", rope.transform);
        B.Set(helper, "elementParent", parent.transform);
        B.Set(helper, "cylinder", cylinder);
        return go;
    }

    // ---- StageGenerator: the stage prefab with its points and turning templates, and the wall ----

    static GameObject BuildStageGenerator()
    {
        var generator = B.Obj("StageGenerator").AddComponent<StageGenerator>();
        B.Set(generator, "stagePrefab", BuildStage());
        var wall = B.Obj("Wall");
        Visual("Visual", wall.transform, "Wall");
        B.Set(generator, "wallPrefab", wall.AddComponent<Wall>());
        return generator.gameObject;
    }

    static GameObject BuildStage()
    {
        var go = B.Obj("Stage");
        var props = go.AddComponent<StageCompoProperties>();
        go.AddComponent<StageCompoSetup>();
        var ground = B.At(B.Obj("GroundParent", go.transform), 0, -0.6f);
        var stage = go.AddComponent<PuzzleStage>();
        B.Set(stage, "GroundPrefab", Resources.Load<GameObject>(GroundPath));
        B.Set(stage, "groundParent", ground.transform);
        // Eight points in a row 0.9 apart, big and small in turn, listed from the middle outwards.
        float[] xs = { -0.45f, 0.45f, 1.35f, -1.35f, -2.25f, 2.25f, 3.15f, -3.15f };
        props.stagePoints = Enumerable.Range(0, 8).Select(i => new StageCompoProperties.StagePoint
        {
            point = B.At(B.Obj("Point" + (i + 1), go.transform), xs[i], 0).transform,
            bigElement = i % 2 == 0
        }).ToArray();
        foreach (StageCompoProperties.TurnType type in Enum.GetValues(typeof(StageCompoProperties.TurnType)))
        {
            if (type == StageCompoProperties.TurnType.None)
            {
                continue;
            }
            string name = type.ToString();
            var template = B.Obj(name, go.transform).AddComponent<ContinuousTurning>();
            template.right = name.StartsWith("Right");
            template.up = name.StartsWith("Up");
            template.forward = name.StartsWith("Forward");
            template.local = name.Contains("Local");
            template.clockwise = name.EndsWith("Clockwise");
            typeof(StageCompoProperties).GetField(name).SetValue(props, template.gameObject);
        }
        return go;
    }

    // ---- SceneArranger: the camera markers and layout values per aspect ----

    static GameObject BuildSceneArranger()
    {
        var arranger = B.Obj("SceneArranger").AddComponent<SceneArranger>();
        // Init moves the arranger to (0, 2.785, 0), so the markers sit that much lower to land on the cameras' places.
        var offset = new Vector3(0, 2.785f, 0);
        string[] aspects = { "ipX", "hd", "hdh", "t" };
        float[] halfWidths = { 5.5f, 5f, 5f, 4.5f };
        float[] fieldOfViews = { 40f, 40f, 44f, 50f };
        for (int i = 0; i < aspects.Length; i++)
        {
            string p = aspects[i];
            var persp = B.Obj(p + "_PerspCam", arranger.transform);
            persp.transform.localPosition = B.PerspCamPos - offset;
            persp.transform.localRotation = Quaternion.LookRotation(B.StageCentre - B.PerspCamPos);
            var ortho = B.Obj(p + "_OrthoCam", arranger.transform);
            ortho.transform.localPosition = B.OrthoCamPos - offset;
            var template = B.Obj(p + "_TemplateParent", arranger.transform);
            template.transform.localPosition = -offset;
            B.Set(arranger, p + "_leftPos", -halfWidths[i]);
            B.Set(arranger, p + "_rightPos", halfWidths[i]);
            B.Set(arranger, p + "_yPos", 3.2f);
            B.Set(arranger, p + "_perspCamTrans", persp.transform);
            B.Set(arranger, p + "_orthoCamTrans", ortho.transform);
            B.Set(arranger, p + "_templateParentPos", template.transform);
            B.Set(arranger, p + "_perspCamFOV", fieldOfViews[i]);
            B.Set(arranger, p + "_orthoCamSize", 5f);
            B.Set(arranger, p + "_stageElementsAdjust", 0.875f);
            B.Set(arranger, p + "_dragElementsAdjust", 1.15f);
            B.Set(arranger, p + "_UI_backButtonPosX", 120f);
        }
        return arranger.gameObject;
    }

    // ---- Decorations: tappable (perspective layer), tweened, and the sky ----

    // Flower: wobbles and toggles its sparkles (with a sound) on a tap. Tree: a tap on its crown jiggles it. Sun: pulses,
    // its rays turn, its light flashes the rays; its glow light is off on Android. Sky: the backdrop's colour gradient.
    static GameObject BuildDecorations()
    {
        var go = B.Obj("MenuDecorations");
        var flower = B.At(Visual("Flower", go.transform, "Flower"), -3.3f, 1f);
        flower.AddComponent<BoxCollider>().size = new Vector3(0.6f, 1.2f, 0.6f);
        flower.AddComponent<Wobble>()._camSourceType = CamSourceType.perspective;
        var sound = flower.AddComponent<AudioSource>();
        sound.clip = B.Clip("Sparkle");
        var effects = flower.AddComponent<OnTap_ParticleEffects>();
        effects._camSourceType = CamSourceType.perspective;
        var sparkles = B.Obj("Sparkles", flower.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        effects.particles = new[] { new OnTap_ParticleEffects.Effect { activationType = ActivationType.toggle, particlePrefab = sparkles, audioClip = sound } };
        var tree = B.At(Visual("Tree", go.transform, "Tree"), 3.3f, 1f);
        B.At(B.Obj("Crown", tree.transform, typeof(BoxCollider), typeof(Jiggering)), 0, 0.5f).GetComponent<Jiggering>()._camSourceType = CamSourceType.perspective;
        Layer(go, "RaycastPerspective");

        var sun = B.At(Visual("Sun", go.transform, "Sun"), -2.5f, 3.6f, 4f);
        Tweening(sun, WK_BasicTweening.TweenType.Pulse, null, null);
        var rays = Visual("SunRays", sun.transform, "SunRays");
        Tweening(rays, WK_BasicTweening.TweenType.Rotate, null, null).RotationSpeed = new Vector3(0, 0, 20f);
        var light = B.Obj("SunLight", sun.transform, typeof(Light)).GetComponent<Light>();
        Tweening(light.gameObject, WK_BasicTweening.TweenType.Flash_Simple, light, rays.GetComponent<MeshRenderer>());
        B.Set(B.Obj("SunGlow", sun.transform, typeof(Light), typeof(DisableUnderCondition)).GetComponent<DisableUnderCondition>(), "ANDROID", true);
        var sky = B.At(Visual("Sky", go.transform, "Sky"), 0, 3f, 8f);
        sky.transform.localScale = new Vector3(30f, 12f, 1f);
        var gradient = sky.AddComponent<SpecialColrShaderSetup>();
        B.Set(gradient, "gradientYStartPos", -0.6f);
        B.Set(gradient, "gradientHeight", 8f);
        return go;
    }

    static WK_BasicTweening Tweening(GameObject go, WK_BasicTweening.TweenType type, Light light, Renderer renderer)
    {
        var t = go.AddComponent<WK_BasicTweening>();
        t.tweenType = type;
        B.Set(t, "targetLights", light != null ? new List<Light> { light } : new List<Light>());
        B.Set(t, "targetMaterials", renderer != null ? new List<Renderer> { renderer } : new List<Renderer>());
        B.Set(t, "targetTransforms", new List<Transform>());
        return t;
    }

    // ---- UI prefabs ----

    static GameObject BuildUICanvas()
    {
        var go = B.OverlayCanvas("UICanvas", 5);
        var handler = go.AddComponent<UICanvasHandler>();
        var back = B.At(B.Button("BackButton", go.transform, handler.ForceBackToMenu).gameObject, 120f, 440f);
        B.Set(handler, "backButton", back);
        return go;
    }

    static GameObject BuildWebView()
    {
        var go = B.OverlayCanvas("WK_WebView", 50);
        var block = go.AddComponent<Image>();
        block.color = new Color(0, 0, 0, 0.5f);
        block.enabled = false;
        go.AddComponent<WK_WebView>();
        return go;
    }

    // What Unity keeps as a button's persistent call with an object argument: the button hands itself to the gate.
    private class GateButtonCall : MonoBehaviour
    {
        public WKParentalGate gate;
        public Button button;

        public void Click()
        {
            gate.OnButtonClickCallback(button);
        }
    }

    // The parental gate: a dimming background, the sliding container with its three titles and a grid of four rows
    // of three buttons (GateButton1..12, 10 hidden), each with a Text child.
    static GameObject BuildParentalGate()
    {
        var go = B.OverlayCanvas("WKParentalGate", 100);
        var gate = go.AddComponent<WKParentalGate>();
        var background = B.Image("GateBackground", go.transform);
        background.color = new Color(0, 0, 0, 0.45f);
        var container = B.Ui("GateContainer", go.transform);
        B.Image("GatePanel", container.transform);
        B.Set(gate, "container", (RectTransform)container.transform);
        B.Set(gate, "bgImage", background.gameObject);
        B.Set(gate, "mainTitle", B.At(B.Text("GateMainTitle", container.transform, "").gameObject, 0, 250).GetComponent<Text>());
        B.Set(gate, "secondaryTitle", B.At(B.Text("GateSecondaryTitle", container.transform, "").gameObject, 0, 180).GetComponent<Text>());
        B.Set(gate, "operationTitle", B.At(B.Text("GateOperationTitle", container.transform, "").gameObject, 0, 100).GetComponent<Text>());
        var grid = B.At(B.Ui("GateButtonGrid", container.transform), 0, -100);
        B.Set(gate, "buttonGrid", grid.transform);
        for (int row = 0; row < 4; row++)
        {
            var line = B.At(B.Ui("GateButtonRow" + (row + 1), grid.transform), 0, -110 * row);
            for (int col = 0; col < 3; col++)
            {
                int n = row * 3 + col + 1;
                var button = B.Button("GateButton" + n, line.transform);
                B.At(button.gameObject, (col - 1) * 150f, 0);
                B.Text("GateButton" + n + "Text", button.transform, n.ToString());
                var call = button.gameObject.AddComponent<GateButtonCall>();
                call.gate = gate;
                call.button = button;
                button.onClick.AddListener(call.Click);
                if (n == 1)
                {
                    B.Set(gate, "firstButton", button);
                }
                // The keypad's blank key: no gate puzzle labels or uses button 10 (index 9).
                button.gameObject.SetActive(n != 10);
            }
        }
        return go;
    }

    // The gift crate in front of the puzzle camera: tapped (orthographic layer) on the crate, a direct child with a
    // collider; box and ribbon are coloured by GiftBoxSetup.
    static GameObject BuildAchievementCanvas()
    {
        var go = B.At(B.Obj("AchievementCanvas"), B.OrthoCamPos.x, B.OrthoCamPos.y, -5f);
        var canvas = go.AddComponent<AchievementCanvas>();
        canvas._camSourceType = CamSourceType.orthographic;
        var crate = B.Obj("GiftBox", go.transform, typeof(BoxCollider));
        crate.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
        var gift = crate.AddComponent<GiftBoxSetup>();
        B.Set(gift, "box", Visual("Box", crate.transform, "GiftBox").GetComponent<MeshRenderer>());
        B.Set(gift, "schleife", B.At(Visual("Schleife", crate.transform, "GiftRibbon"), 0, 0.6f).GetComponent<MeshRenderer>());
        B.Set(canvas, "crate", gift);
        Layer(go, "RaycastOrthographic");
        return go;
    }
}

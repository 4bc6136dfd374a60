// Issue 8: the screen-aspect layout (SceneArranger, PositionAdjustment) and the utility calls (Pool, Sorter, extensions).
using System;
using System.Collections.Generic;
using System.Linq;
using Ralrenix;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class LayoutAndUtilityTests : GameTest
{
    /// <summary>
    /// A poolable component that records the pool it is handed to. This lets the pool tests check
    /// that link.
    /// </summary>
    public class Bubble : MonoBehaviour, IPooling<Bubble>
    {
        public Pool<Bubble> Own;

        public void SetOwnPool(Pool<Bubble> pool)
        {
            Own = pool;
        }
    }

    /// <summary>
    /// The screen and desktop sizes hold only while run executes. The finally block restores
    /// 1920x1080 with a 0x0 desktop even when an assertion fails, so later tests start from the
    /// same size.
    /// </summary>
    static void AtScreen(int width, int height, Action run, int desktopWidth = 0, int desktopHeight = 0)
    {
        Host.Settings.ScreenWidth = width;
        Host.Settings.ScreenHeight = height;
        Host.Settings.DesktopWidth = desktopWidth;
        Host.Settings.DesktopHeight = desktopHeight;
        try
        {
            run();
        }
        finally
        {
            Host.Settings.ScreenWidth = 1920;
            Host.Settings.ScreenHeight = 1080;
            Host.Settings.DesktopWidth = Host.Settings.DesktopHeight = 0;
        }
    }

    /// <summary>
    /// 1125x2436 gives the same results as 2436x1125, so orientation does not change the layout.
    /// 1800x1000 (ratio 1.8) counts as 18:9, while 1700x1000 (1.7) lands with 1024x768 (about 1.33)
    /// in the 4:3 layout.
    /// </summary>
    [Theory]
    [InlineData(2436, 1125, "_189", 5.5f, 40f)]
    [InlineData(1125, 2436, "_189", 5.5f, 40f)]
    [InlineData(1800, 1000, "_189", 5.5f, 40f)]
    [InlineData(1920, 1080, "_169", 5f, 40f)]
    [InlineData(1280, 800, "_1610", 5f, 44f)]
    [InlineData(1700, 1000, "_43", 4.5f, 50f)]
    [InlineData(1024, 768, "_43", 4.5f, 50f)]
    public void SceneArrangerPicksTheLayoutFromTheScreenAspect(int width, int height, string aspect, float halfWidth, float fieldOfView)
    {
        AtScreen(width, height, () =>
        {
            Host.LoadScene("Forms_1");
            Host.Run(0.1f);

            PuzzleSceneManager psm = PuzzleSceneManager.Instance;
            // The arranger's aspect member is read by name.
            Assert.Equal(aspect, Build.Get(UnityEngine.Object.FindObjectOfType<SceneArranger>(), "aspect").ToString());
            Assert.Equal(halfWidth, psm.elementDrawer.Right.transform.localPosition.x, 3);
            Assert.Equal(-halfWidth, psm.elementDrawer.Left.transform.localPosition.x, 3);
            Assert.Equal(fieldOfView, psm.PerspectiveCam.fieldOfView, 3);
        });
    }

    // The play screen's corner button moves inwards on 18:9 screens only, and keeps that place when shown again; a
    // 16:9 window on an 18:9 desktop counts as 16:9.
    [Theory]
    [InlineData(2436, 1125, -740f, 360f)]
    [InlineData(1800, 1000, -740f, 360f)]
    [InlineData(1920, 1080, -800f, 420f)]
    [InlineData(1920, 1080, -800f, 420f, 2436, 1125)]
    public void PositionAdjustmentOffsetsTheButtonPerAspect(int width, int height, float x, float y, int desktopWidth = 0, int desktopHeight = 0)
    {
        AtScreen(width, height, () =>
        {
            StartMenu();
            // The play screen is shown, left and shown again. The asserted place is therefore the
            // one after the second showing, which shows the offset is not added twice.
            Type("click PlayButton", "wait 2", "click BackButton", "wait 2", "click PlayButton", "wait 2");

            Vector3 position = Find("BackButton").transform.localPosition;
            Assert.Equal(x, position.x, 3);
            Assert.Equal(y, position.y, 3);
        }, desktopWidth, desktopHeight);
    }

    // The glow camera is flagged off for Android only, so it works here; the stage camera zooms with or without it.
    [Fact]
    public void TheStageCameraZoomsWithOrWithoutItsGlowCamera()
    {
        Host.LoadScene("Forms_1");
        Host.Run(0.5f);
        Camera glow = Find("GlowPrePassCamera").GetComponent<Camera>();
        Assert.True(glow.gameObject.activeSelf);

        CameraBehaviour.Instance.ZoomIn();
        Host.Run(1.5f);
        // After the zoom-in the glow camera's orthographic size has followed to 0.001.
        Assert.Equal(0.001f, glow.orthographicSize, 4);

        // With the glow camera reference removed, ZoomIn must still finish and call its callback.
        Build.Set(CameraBehaviour.Instance, "glowPrePassCamera", null);
        bool zoomedIn = false;
        CameraBehaviour.Instance.ZoomIn(() => zoomedIn = true);
        Host.Run(1.5f);
        Assert.True(zoomedIn);
    }

    // A tap on the crown punches the tree by at most 45 degrees an axis from its own turn, and it settles back there.
    [Fact]
    public void ATapJigglesTheTreeAroundItsOwnTurn()
    {
        StartMenu();
        Transform tree = Find("Tree").transform;
        // A start turn of 150 degrees distinguishes a jiggle around the tree's own rotation from
        // one around the identity.
        tree.rotation = Quaternion.Euler(0, 150f, 0);
        Quaternion start = tree.rotation;
        float most = 0;
        Type("tap Crown");
        for (int i = 0; i < 60; i++)
        {
            Host.Run(1f / 60f);
            // Each Euler angle of the turn relative to the start is mapped into -180..180 before
            // taking its size. For example, 350 becomes -10 and counts as 10 degrees.
            Vector3 turn = (Quaternion.Inverse(start) * tree.rotation).eulerAngles;
            most = Math.Max(most, new[] { turn.x, turn.y, turn.z }.Max(a => Math.Abs(a > 180 ? a - 360 : a)));
        }
        // At least 1 degree shows that the tap moved the tree, and 45.5 allows rounding at the
        // 45-degree limit. After 60 frames of 1/60 s the tree is back within 1 degree of its
        // start.
        Assert.InRange(most, 1f, 45.5f);
        Assert.True(Quaternion.Angle(start, tree.rotation) < 1f);
    }

    // A touch on a collider at the scene's root (no parent) is no hit for the decorations; with no touch at all a
    // finger is not found.
    [Fact]
    public void TouchesOnAParentlessColliderAndWithoutFingersAreNoHits()
    {
        StartMenu();
        // A collider made at the scene's root with no parent, on the perspective raycast layer,
        // below the origin.
        var blocker = new GameObject("Blocker", typeof(BoxCollider));
        blocker.layer = LayerMask.NameToLayer("RaycastPerspective");
        blocker.transform.position = new Vector3(0, -2f, 0);
        Type("tap Blocker", "wait 0.5");
        Assert.DoesNotContain("sound: Sparkle", Log);
        // With no touch down, looking up finger 0 gives a touch whose fingerId is -1.
        Assert.Equal(-1, Find("Flower").GetComponent<Wobble>().GetTouchByFingerID(0).fingerId);
    }

    [Fact]
    public void PoolHandsOutItsClonesLastInFirstOut()
    {
        var template = new GameObject("Bubble").AddComponent<Bubble>();
        // The pool has two clones made in advance, and with these arguments a third request
        // returns null instead of growing.
        var pool = new Pool<Bubble>(template, 2, true, true);

        Bubble first = pool.PoolObject;
        Bubble second = pool.PoolObject;
        // Clones are named in creation order, Bubble_0 then Bubble_1. The first request gets
        // Bubble_1, the last one made.
        Assert.Equal("Bubble_1", first.name);
        Assert.Equal("Bubble_0", second.name);
        Assert.Same(pool, first.Own);
        Assert.True(first.gameObject.activeSelf);
        Assert.Null(pool.PoolObject);

        // Giving an object back through the setter deactivates it and hides it in the hierarchy.
        // Taking it again clears its hideFlags.
        pool.PoolObject = first;
        Assert.False(first.gameObject.activeSelf);
        Assert.Equal(HideFlags.HideInHierarchy, first.hideFlags);
        Assert.Same(first, pool.PoolObject);
        Assert.Equal(HideFlags.None, first.hideFlags);

        // A pool built from the template alone makes a clone on demand and never hands out the
        // template itself.
        var open = new Pool<Bubble>(template);
        Bubble grown = open.PoolObject;
        Assert.Same(open, grown.Own);
        Assert.NotSame(template, grown);
    }

    [Fact]
    public void SorterOrdersInPlaceAndKeepsTies()
    {
        // Sorting by distance to a reference at the origin gives distances 1, 1, 3, 3 and 5. Ties
        // keep their input order: x-1 (input index 1) comes before x1 (index 3), and x3 before
        // x-3.
        var objects = new[] { 5f, -1f, 3f, 1f, -3f }.Select(x => new GameObject("x" + x) { transform = { position = new Vector3(x, 0, 0) } }).ToList();
        objects.Sort(new GameObject("Reference").transform);
        Assert.Equal("x-1 x1 x3 x-3 x5", string.Join(" ", objects.Select(g => g.name)));

        int[] numbers = { 3, 1, 2 };
        // A null comparer falls back to ascending order.
        numbers.Sort((Func<int, int, bool>)null);
        Assert.Equal(new[] { 1, 2, 3 }, numbers);

        var words = new List<string> { "b1", "a1", "b2", "a2" };
        // The comparer is true when a belongs after b. The sort is stable, so b1 stays before b2
        // and a1 before a2.
        words.Sort((a, b) => a[0] > b[0]);
        Assert.Equal(new[] { "a1", "a2", "b1", "b2" }, words);
    }

    [Fact]
    public void ExtensionsCompute()
    {
        // Each call yields the next non-null entry, and null once none remain.
        object[] slots = { null, "p", "q" };
        Assert.Equal("p", slots.GetObject());
        Assert.Equal("q", slots.GetObject());
        Assert.Null(slots.GetObject());
        Assert.True(new[] { 1, 2 }.AnyEquals(2));
        Assert.True(new object[] { null, "p" }.AnyEquals("p"));
        Assert.False(new[] { 1, 2 }.AnyEquals(3));
        Assert.Equal(new[] { 1.5f, 3f }, new[] { 1, 2 }.Convert(i => i * 1.5f));

        // (1 + 2 + 6) / 3 = 3, and an empty list averages to 0.
        Assert.Equal(3f, new List<float> { 1, 2, 6 }.Average());
        Assert.Equal(0f, new List<float>().Average());

        // Red writes lowercase hex and Bold wraps the colour tag. Colored with an int writes its
        // RRGGBBAA hex in uppercase.
        Assert.Equal("<b><color=#ff0000ff>x</color></b>", "x".Red().Bold());
        Assert.Equal("<color=#FF0000FF>y</color>", "y".Colored(unchecked((int)0xFF0000FF)));
        Assert.Equal("<color=#000000ff>k</color>", "k".Black());

        // The parsed array enumerates into nodes of both kinds, a string and an object.
        JSONNode[] nodes = ((JSONArray)JSON.Parse("[\"a\", {\"k\": \"v\"}]")).ToArray();
        Assert.Equal("a", nodes[0].Value);
        Assert.Equal("v", nodes[1]["k"].Value);
    }
}

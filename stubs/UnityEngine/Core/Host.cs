// The engine's part that Unity itself would play: object registry, message dispatch, the player loop, scenes,
// prefabs and cloning. Host programs and tests drive the game through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class HostSettings
    {
        public string PlayerPrefsPath = "playerprefs.txt";
        public int ScreenWidth = 1920;
        public int ScreenHeight = 1080;
        // The desktop's resolution when the game runs in a window of another size; 0 means the screen's.
        public int DesktopWidth, DesktopHeight;
        public Dictionary<string, string> HostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public SystemLanguage Language = SystemLanguage.English;
        public NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public int WebTimeoutMs = 10000;
        public string Identifier = "com.example.shapepuzzle";
    }

    public static class Host
    {
        private sealed class InvokeTimer
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public bool cancelled;
        }

        public static HostSettings Settings = new HostSettings();
        public static float FixedStep = 1f / 60f;
        public static bool QuitRequested;
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static event Action FrameTick;
        public static event Action Resetting;
        public static event Action<string> Log;
        public static event Action<string> SceneLoaded;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeTimer> invokes = new List<InvokeTimer>();
        private static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<string, Func<Object>> assetBuilders = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly string[] dispatchFrames = { "InvokeStub_", "System.Reflection.", "Host.Send(", "Host.Advance(", "Host.Step(" };
        private static int assetDepth, suspendDepth;
        private static bool quitPending, quitSent;
        private static string pendingScene;
        internal static Scene activeScene;

        internal static bool AssetMode { get { return assetDepth > 0; } }

        // ---- host-facing API ----

        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (GameObject g in objects) MarkDestroyed(g);
            foreach (Object o in assets.Values)
            {
                if (o is GameObject g) MarkDestroyed(g);
                else o.destroyed = true;
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            scenes.Clear();
            assetBuilders.Clear();
            assets.Clear();
            Exceptions.Clear();
            assetDepth = suspendDepth = 0;
            pendingScene = null;
            activeScene = default(Scene);
            QuitRequested = quitPending = quitSent = false;
            Time.ResetClock();
            Input.Clear(true);
            PlayerPrefs.Unload();
            LayerMask.ResetNames();
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void RegisterPrefab(string path, Func<GameObject> build) { RegisterAsset(path, build); }

        // Any asset that Resources.Load finds under its path (a prefab, a font), built lazily once.
        public static void RegisterAsset(string path, Func<Object> build)
        {
            assetBuilders[path] = build;
            assets.Remove(path);
        }

        public static void SetLayerName(int layer, string name) { LayerMask.SetName(layer, name); }

        public static void LoadScene(string name)
        {
            SceneManager.LoadScene(name);
            while (pendingScene != null) Step();
        }

        public static void Run(float seconds)
        {
            // Every Step passes FixedStep to Time as the frame's length, so time moves in whole
            // frames, unlike Unity's varying frame times. With 1/60, Run(0.5) gives ceil(29.999) =
            // 30 frames, and Run(0) still runs one. The 1e-3 keeps a float result such as 30.0001
            // from adding a frame.
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FixedStep - 1e-3));
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>
        /// A frame runs Start for enabled components not yet started, then FixedUpdate as often as
        /// Time grants, Update, next-frame coroutines, due Invokes, FrameTick, LateUpdate,
        /// end-of-frame coroutines, due destroys, a requested scene load and the purge. Nothing is
        /// rendered in between.
        /// </summary>
        public static void Step()
        {
            Time.BeginFrame(FixedStep);
            foreach (Component c in components.ToArray())
            {
                if (!c.destroyed && c.enabledSent && !c.started)
                {
                    c.started = true;
                    if (Send(c, "Start") is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
                }
            }
            while (Time.TakeFixedStep()) Broadcast("FixedUpdate");
            Broadcast("Update");
            ResumeCoroutines(false);
            RunInvokes();
            if (FrameTick != null)
            {
                try
                {
                    FrameTick();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
            Broadcast("LateUpdate");
            ResumeCoroutines(true);
            float now = Time.time;
            // A destroy with delay 0 is due within the frame that asked for it, so it happens at
            // this Step's end, after LateUpdate.
            foreach (KeyValuePair<Object, float> d in destroys.ToArray())
            {
                if (d.Value > now) continue;
                destroys.Remove(d);
                DestroyNow(d.Key);
            }
            if (pendingScene != null) LoadPendingScene();
            // Destroyed or finished entries leave the lists only here. The loops above run over
            // copies and skip them by their flags.
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done);
            invokes.RemoveAll(t => t.cancelled);
            Input.Clear();
            if (quitPending) Quit();
        }

        // Ends the game once: sets QuitRequested and sends OnApplicationQuit (Application.Quit does it at the end of the frame).
        public static void Quit()
        {
            quitPending = false;
            if (quitSent) return;
            quitSent = QuitRequested = true;
            SendToAll("OnApplicationQuit", null);
        }
        internal static void RequestQuit() { quitPending = true; }
        public static void SendFocus(bool hasFocus) { SendToAll("OnApplicationFocus", hasFocus); }

        public static void AddTouch(Vector2 position, TouchPhase phase, int fingerId = 0) { Input.AddTouch(position, phase, fingerId); }
        public static void SetMouse(Vector2 position, bool down) { Input.SetMouse(position, down); }
        public static void PressKey(KeyCode key) { if (key != KeyCode.Escape || !UniWebView.TakeBackKey()) Input.PressKey(key); }

        // The active scene objects (each root followed by its active children, depth first), for a host's listing.
        public static IEnumerable<GameObject> AllActive() { return FindObjects(typeof(GameObject), false).Cast<GameObject>(); }

        internal static void Write(string line)
        {
            Console.WriteLine(line);
            Log?.Invoke(line);
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            // The frames below the game's own (reflection, this dispatcher) are left out.
            IEnumerable<string> frames = (e.StackTrace ?? "").Split('\n').Select(l => l.TrimEnd('\r'))
                .TakeWhile(l => !dispatchFrames.Any(l.Contains));
            Write(e.GetType().Name + ": " + e.Message + Environment.NewLine + string.Join(Environment.NewLine, frames));
        }

        // ---- registry and messages ----

        internal static void Register(GameObject g)
        {
            if (!g.isAsset) objects.Add(g);
        }

        internal static void Register(Component c)
        {
            if (!c.go.isAsset) components.Add(c);
        }

        internal static void Collect(GameObject g, List<GameObject> list, bool includeInactive)
        {
            if (!includeInactive && !g.activeSelf) return;
            list.Add(g);
            foreach (Transform c in g.transform.children) Collect(c.go, list, includeInactive);
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject g in objects.ToArray())
            {
                if (!g.destroyed && g.transform.parentTr is null) Collect(g, list, includeInactive);
            }
            if (type == typeof(GameObject) || type == typeof(Object)) return list;
            return list.SelectMany(g => g.components).Where(type.IsInstanceOfType);
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject r in AllActive())
                {
                    if (r.transform.parentTr is null && r.name == parts[0])
                    {
                        Transform t = r.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                }
                return null;
            }
            return AllActive().FirstOrDefault(g => g.name == name);
        }

        private static MethodInfo Method(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (methods.TryGetValue(key, out MethodInfo mi)) return mi;
            for (Type t = type; mi == null && t != null && t != typeof(Component); t = t.BaseType)
            {
                mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition);
            }
            methods[key] = mi;
            return mi;
        }

        // Calls a message method by name (any visibility, base classes too) if the component has it.
        internal static object Send(Component c, string message, object arg = null)
        {
            // A null argument selects the zero-parameter method. The search runs from the
            // component's type up to, but not including, Component, and it caches misses too.
            MethodInfo mi = Method(c.GetType(), message, arg == null ? 0 : 1);
            if (mi == null) return null;
            try
            {
                // DoNotWrapExceptions hands Report the game's own exception, not a
                // TargetInvocationException. As in Unity, the error is logged and dispatch goes
                // on.
                return mi.Invoke(c, BindingFlags.DoNotWrapExceptions, null, arg == null ? null : new[] { arg }, null);
            }
            catch (Exception e)
            {
                Report(e);
                return null;
            }
        }

        private static void Call(Component c, string method)
        {
            if (Method(c.GetType(), method, 0) == null) Debug.LogError("Trying to call method " + c.GetType().Name + "." + method + " which does not exist.");
            else Send(c, method);
        }

        private static void Broadcast(string message)
        {
            foreach (Component c in components.ToArray())
            {
                if (!c.destroyed && c.enabledSent && c.started) Send(c, message);
            }
        }

        private static void SendToAll(string message, object arg)
        {
            foreach (Component c in components.ToArray())
            {
                if (!c.destroyed && c.awoken) Send(c, message, arg);
            }
        }

        // Brings the messages of a subtree in line with its state: Awake once active, OnEnable/OnDisable as it changes.
        internal static void Sync(GameObject root)
        {
            // While suspendDepth is above zero (a scene build or an Instantiate under way),
            // nothing is sent. The caller syncs the roots afterwards, so Awake and OnEnable come
            // only once the whole tree exists.
            if (root.isAsset || suspendDepth > 0 || root.destroyed) return;
            List<GameObject> list = new List<GameObject>();
            Collect(root, list, true);
            foreach (GameObject g in list)
            {
                foreach (Component c in g.components.ToArray()) SyncComponent(c);
            }
        }

        internal static void SyncComponent(Component c)
        {
            if (c.destroyed || c.go.isAsset || suspendDepth > 0 || c is Transform) return;
            bool active = c.go.activeInHierarchy;
            if (active && !c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
                // Awake may destroy the component or deactivate its object, so both are checked
                // again before OnEnable.
                if (c.destroyed) return;
                active = c.go.activeInHierarchy;
            }
            bool want = active && c.IsOn;
            if (want && !c.enabledSent)
            {
                c.enabledSent = true;
                Send(c, "OnEnable");
            }
            else if (!want) Disable(c);
            if (!active && c is MonoBehaviour mb) StopCoroutines(mb, co => true);
        }

        private static void Disable(Component c)
        {
            if (!c.enabledSent) return;
            c.enabledSent = false;
            Send(c, "OnDisable");
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj is null || obj.destroyed) return;
            destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject g)
            {
                if (!g.isAsset)
                {
                    List<GameObject> list = new List<GameObject>();
                    Collect(g, list, true);
                    // Every OnDisable in the subtree comes before any OnDestroy. An asset
                    // GameObject gets neither message, only the destroyed marks.
                    foreach (Component c in list.SelectMany(x => x.components).ToArray())
                    {
                        if (!c.destroyed) Disable(c);
                    }
                    foreach (Component c in list.SelectMany(x => x.components).ToArray())
                    {
                        if (c.awoken && !c.destroyed) Send(c, "OnDestroy");
                    }
                }
                // An OnDestroy handler may already have destroyed this object, and then it is not
                // unlinked twice.
                if (g.destroyed) return;
                Transform p = g.transform.parentTr;
                if (!(p is null)) p.children.Remove(g.transform);
                g.transform.parentTr = null;
                MarkDestroyed(g);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                Disable(c);
                if (c.awoken) Send(c, "OnDestroy");
                c.go.components.Remove(c);
                MarkComponent(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.components) MarkComponent(c);
            foreach (Transform t in g.transform.children) MarkDestroyed(t.go);
        }

        private static void MarkComponent(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, co => true);
                CancelInvokes(mb, null);
            }
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.go.activeInHierarchy || owner.destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == (object)owner && !co.done && match(co)) co.done = true;
            }
        }

        private static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0 && !co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                // A yielded IEnumerator is pushed and driven on the same Coroutine. Its first step
                // runs at once, and the outer routine continues in the same call when it ends.
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = y;
                co.waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
                return;
            }
            co.done = true;
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.wait is WaitForEndOfFrame) return endOfFrame;
            // No wait but WaitForEndOfFrame resumes in the end-of-frame pass or in the frame it
            // was yielded in. Yielding null in frame 5 resumes in frame 6, after Update.
            if (endOfFrame || Time.frameCount <= co.waitFrame) return false;
            if (co.wait is WaitForSeconds) return Time.time >= co.waitUntil;
            if (co.wait is Coroutine other) return other.done;
            return true;
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && Ready(co, endOfFrame)) Advance(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(new InvokeTimer { owner = owner, method = method, time = Time.time + delay });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (InvokeTimer t in invokes)
            {
                if (t.owner == (object)owner && (method == null || t.method == method)) t.cancelled = true;
            }
        }

        private static void RunInvokes()
        {
            foreach (InvokeTimer t in invokes.ToArray())
            {
                if (t.cancelled || Time.time < t.time) continue;
                // The timer is marked before the call, so it fires only once. The owner's enabled
                // state is not checked.
                t.cancelled = true;
                Call(t.owner, t.method);
            }
        }

        // ---- scenes and prefabs ----

        internal static void RequestScene(string name) { pendingScene = name; }

        private static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject g in objects.ToArray())
            {
                if (!g.destroyed && g.transform.parentTr is null && !g.keepOnLoad) DestroyNow(g);
            }
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
            activeScene = new Scene(name);
            // The builder's objects get no Awake or OnEnable until build returns, and then each
            // root is synced. A builder that throws still leaves its partial scene live.
            suspendDepth++;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Report(e);
            }
            finally
            {
                suspendDepth--;
            }
            foreach (GameObject g in objects.ToArray())
            {
                if (g.transform.parentTr is null) Sync(g);
            }
            SceneLoaded?.Invoke(name);
        }

        internal static Object Asset(string path)
        {
            if (assets.TryGetValue(path, out Object built)) return built;
            if (!assetBuilders.TryGetValue(path, out Func<Object> build)) return null;
            assetDepth++;
            try
            {
                // A builder that throws leaves nothing cached, so the next load tries again.
                // Objects made while assetDepth is above zero are assets, kept out of the registry
                // and sent no messages.
                built = build();
            }
            finally
            {
                assetDepth--;
            }
            assets[path] = built;
            return built;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                Cloner.CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            bool asset = AssetMode || (parent != null && parent.go.isAsset);
            Vector3 wp = src.transform.position, ws = src.transform.lossyScale;
            Quaternion wr = src.transform.rotation;
            suspendDepth++;
            GameObject root;
            try
            {
                root = CloneTree(src, map, asset);
                // Fields are copied only after the whole tree exists. A reference to anything
                // inside the tree then points at its copy, while references outside it stay
                // shared.
                foreach (KeyValuePair<object, object> pair in map.ToArray())
                {
                    if (pair.Key is Component c && !(c is Transform))
                    {
                        Cloner.CopyFields(c, pair.Value, map, 0);
                    }
                }
                root.name = src.name + "(Clone)";
                Transform t = root.transform;
                if (pos.HasValue)
                {
                    t.SetParent(parent, false);
                    t.position = pos.Value;
                    t.rotation = rot.Value;
                }
                else if (parent == null || worldStays)
                {
                    t.localPosition = wp;
                    t.localRotation = wr;
                    t.localScale = ws;
                    t.SetParent(parent, true);
                }
                else
                {
                    t.SetParent(parent, false);
                }
            }
            finally
            {
                suspendDepth--;
            }
            Sync(root);
            return original is Component ? (Object)map[original] : root;
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map, bool asset)
        {
            GameObject g = new GameObject(src.name, asset, src.transform is RectTransform);
            // An inactive source gives an inactive clone, which gets no Awake until it is
            // activated.
            g.activeFlag = src.activeFlag;
            g.layer = src.layer;
            g.tag = src.tag;
            g.hideFlags = src.hideFlags;
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.CopyFrom(src.transform);
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(copy);
                if (c is Behaviour b) ((Behaviour)copy).enabledFlagRaw = b.enabledFlagRaw;
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cg = CloneTree(child.go, map, asset);
                cg.transform.parentTr = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }
    }
}

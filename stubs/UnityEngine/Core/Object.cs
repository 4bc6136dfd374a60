// Stand-in for Unity's UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1
    }

    public class Object
    {
        private static int lastId;
        private readonly int instanceId = ++lastId;
        private string objectName = "";
        internal bool destroyed;

        public HideFlags hideFlags { get; set; }
        public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }
        public int GetInstanceID() { return instanceId; }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
        public override int GetHashCode() { return instanceId; }
        public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Host.Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Host.Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Host.Clone(original, null, false, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Host.Clone(original, parent, false, position, rotation);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Host.ScheduleDestroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // The flag goes on the topmost GameObject above the target, so calling this on a child
            // keeps its whole tree; Unity applies DontDestroyOnLoad only to root objects and logs
            // a warning for a child.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return Host.FindObjects(type, false).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Host.FindObjects(typeof(T), false).Cast<T>().ToArray(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeFlag = true, isAsset, keepOnLoad;

        public GameObject(string name) : this(name, Host.AssetMode, false) { }
        public GameObject(string name, params Type[] components)
            : this(name, Host.AssetMode, components.Any(t => typeof(RectTransform).IsAssignableFrom(t)))
        {
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
            }
        }

        internal GameObject(string name, bool asset, bool rect)
        {
            this.name = name;
            isAsset = asset;
            tr = (Transform)Activator.CreateInstance(rect ? typeof(RectTransform) : typeof(Transform), true);
            Attach(tr);
            Host.Register(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (!(c is Transform)) Host.Register(c);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return tr; } }
        /// <summary>
        /// Any int is kept as the layer, whereas Unity accepts only 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is stored as the tag, and CompareTag only tests the text for equality; Unity
        /// rejects a tag that is not defined in the project with an error.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) { return tag == t; }
        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy
        {
            get { return activeFlag && (tr.parentTr is null || tr.parentTr.go.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            Host.Sync(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) ReplaceTransform();
                return tr;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type of each RequireComponent is added, and an abstract one is
                // skipped; Unity also adds the second and third types the attribute can name.
                if (!req.m_Type0.IsAbstract && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Host.SyncComponent(c);
            return c;
        }

        private void ReplaceTransform()
        {
            Transform old = tr;
            RectTransform rt = (RectTransform)Activator.CreateInstance(typeof(RectTransform), true);
            rt.go = this;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt.parentTr = old.parentTr;
            if (!(old.parentTr is null)) old.parentTr.children[old.parentTr.children.IndexOf(old)] = rt;
            rt.children.AddRange(old.children);
            foreach (Transform c in rt.children) c.parentTr = rt;
            rt.localPosition = old.localPosition;
            components[0] = rt;
            tr = rt;
            old.destroyed = true;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        // This object whether active or not, then its children as Host.Collect finds them.
        private IEnumerable<Component> InChildren(bool includeInactive)
        {
            List<GameObject> list = new List<GameObject> { this };
            foreach (Transform c in tr.children) Host.Collect(c.go, list, includeInactive);
            return list.SelectMany(g => g.components);
        }
        private IEnumerable<Component> InParent()
        {
            for (Transform t = tr; !(t is null); t = t.parentTr)
            {
                if (!t.go.activeInHierarchy) continue;
                foreach (Component c in t.go.components) yield return c;
            }
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return InChildren(includeInactive).OfType<T>().FirstOrDefault(); }
        public Component GetComponentInChildren(Type type) { return InChildren(false).FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return InChildren(includeInactive).OfType<T>().ToArray(); }
        public T GetComponentInParent<T>() { return InParent().OfType<T>().FirstOrDefault(); }
        public Component GetComponentInParent(Type type) { return InParent().FirstOrDefault(type.IsInstanceOfType); }

        public static GameObject Find(string name) { return Host.FindGameObject(name); }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, enabledSent, started;

        internal virtual bool IsOn { get { return true; } }

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.tr; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public bool CompareTag(string t) { return go.CompareTag(t); }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type type) { return go.GetComponentInParent(type); }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlagRaw = true;

        internal override bool IsOn { get { return enabledFlagRaw; } }

        public bool enabled
        {
            get { return enabledFlagRaw; }
            set
            {
                if (enabledFlagRaw == value) return;
                enabledFlagRaw = value;
                Host.SyncComponent(this);
            }
        }
        public bool isActiveAndEnabled { get { return enabledFlagRaw && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { Host.StopCoroutines(this, c => c == routine); }

        public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time); }
        public void CancelInvoke(string methodName) { Host.CancelInvokes(this, methodName); }
    }
}

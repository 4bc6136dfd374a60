// Stand-in for Unity's UnityEngine.Transform and RectTransform (engine not available here).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lpos;
        internal Quaternion lrot = Quaternion.identity;
        internal Vector3 lscale = Vector3.one;

        protected Transform() { }

        public virtual Vector3 localPosition { get { return lpos; } set { lpos = value; } }
        public Quaternion localRotation { get { return lrot; } set { lrot = Quaternion.Normalize(value); } }
        public Vector3 localScale { get { return lscale; } set { lscale = value; } }
        public Vector3 localEulerAngles { get { return lrot.eulerAngles; } set { lrot = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentTr is null ? localPosition : parentTr.TransformPoint(localPosition); }
            set { localPosition = parentTr is null ? value : parentTr.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentTr is null ? lrot : parentTr.rotation * lrot; }
            set { localRotation = parentTr is null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentTr is null ? lscale : Vector3.Scale(parentTr.lossyScale, lscale); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }

        private static Vector3 Divide(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + lrot * Vector3.Scale(lscale, p);
            return parentTr is null ? v : parentTr.TransformPoint(v);
        }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentTr is null ? p : parentTr.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(lrot) * (v - localPosition), lscale);
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = lrot * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
        public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z), relativeTo); }
        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = lrot * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
        public Transform parent { get { return parentTr; } set { SetParent(value, true); } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is null && parentTr is null || ReferenceEquals(p, parentTr)) return;
            if (!(p is null) && p.IsChildOf(this))
            {
                Debug.LogError("SetParent: a transform cannot be a child of itself or of its own children.");
                return;
            }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (!(parentTr is null)) parentTr.children.Remove(this);
            parentTr = p;
            if (!(p is null)) p.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                localScale = p is null ? ws : Divide(ws, p.lossyScale);
            }
            Host.Sync(go);
        }
        public Transform root
        {
            get
            {
                Transform t = this;
                while (!(t.parentTr is null)) t = t.parentTr;
                return t;
            }
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public void DetachChildren()
        {
            foreach (Transform c in children.ToArray()) c.SetParent(null, true);
        }
        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; !(t is null); t = t.parentTr)
            {
                if (ReferenceEquals(t, p)) return true;
            }
            return false;
        }
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.go.name == part);
                if (t is null) return null;
            }
            return t;
        }

        private List<Transform> Siblings { get { return parentTr is null ? null : parentTr.children; } }
        public int GetSiblingIndex() { return Siblings?.IndexOf(this) ?? Host.RootIndex(go); }
        public void SetSiblingIndex(int index)
        {
            List<Transform> s = Siblings;
            if (s == null) return;
            s.Remove(this);
            s.Insert(Mathf.Clamp(index, 0, s.Count), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal virtual void CopyFrom(Transform src)
        {
            lpos = src.lpos;
            lrot = src.lrot;
            lscale = src.lscale;
        }
    }

    public sealed class RectTransform : Transform
    {
        private Vector2 ap, sd = new Vector2(100f, 100f), aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f);
        private Vector2 pv = new Vector2(0.5f, 0.5f);

        private RectTransform() { }

        public Vector2 anchoredPosition { get { return ap; } set { ap = value; } }
        public Vector2 sizeDelta { get { return sd; } set { sd = value; } }
        public Vector2 anchorMin { get { return aMin; } set { aMin = value; } }
        public Vector2 anchorMax { get { return aMax; } set { aMax = value; } }
        public Vector2 pivot { get { return pv; } set { pv = value; } }

        private Vector2 ParentSize { get { return parentTr is RectTransform p ? p.rect.size : Vector2.zero; } }

        // The point of the parent's rect that the anchors and the pivot refer to, in the parent's local space.
        private Vector2 AnchorReference
        {
            get
            {
                if (!(parentTr is RectTransform p)) return Vector2.zero;
                Rect r = p.rect;
                Vector2 a = r.min + Vector2.Scale(aMin, r.size), b = r.min + Vector2.Scale(aMax, r.size);
                return a + Vector2.Scale(b - a, pv);
            }
        }

        public override Vector3 localPosition
        {
            get { Vector2 r = AnchorReference; return new Vector3(r.x + ap.x, r.y + ap.y, lpos.z); }
            set { ap = (Vector2)value - AnchorReference; lpos.z = value.z; }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = sd + Vector2.Scale(aMax - aMin, ParentSize);
                return new Rect(-pv.x * size.x, -pv.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return ap - Vector2.Scale(sd, pv); }
            set
            {
                Vector2 d = value - offsetMin;
                sd -= d;
                ap += Vector2.Scale(d, Vector2.one - pv);
            }
        }
        public Vector2 offsetMax
        {
            get { return ap + Vector2.Scale(sd, Vector2.one - pv); }
            set
            {
                Vector2 d = value - offsetMax;
                sd += d;
                ap += Vector2.Scale(d, pv);
            }
        }

        internal override void CopyFrom(Transform src)
        {
            base.CopyFrom(src);
            if (src is RectTransform r)
            {
                ap = r.ap;
                sd = r.sd;
                aMin = r.aMin;
                aMax = r.aMax;
                pv = r.pv;
            }
        }
    }
}

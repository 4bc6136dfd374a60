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
        public Vector3 localEulerAngles { get { return lrot.eulerAngles; } }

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
        public Vector3 lossyScale { get { return parentTr is null ? lscale : Vector3.Scale(parentTr.lossyScale, lscale); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        private static Vector3 Divide(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + lrot * Vector3.Scale(lscale, p);
            return parentTr is null ? v : parentTr.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentTr is null ? p : parentTr.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(lrot) * (v - localPosition), lscale);
        }

        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo) { Rotate(Quaternion.Euler(eulers), relativeTo); }
        public void Rotate(Vector3 axis, float angle, Space relativeTo) { Rotate(Quaternion.AngleAxis(angle, axis), relativeTo); }
        private void Rotate(Quaternion q, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = lrot * q;
            else rotation = q * rotation;
        }
        public Transform parent { get { return parentTr; } set { SetParent(value, true); } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTr)) return;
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

        /// <summary>
        /// With no parent this returns without change; Unity reorders a root object among its
        /// scene's root objects.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (parentTr is null) return;
            List<Transform> s = parentTr.children;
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
        // Anchors and pivot stay at the centre (nothing here sets them), so the rect is sizeDelta around the pivot.
        private Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100f, 100f);

        private RectTransform() { }

        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        /// <summary>
        /// Read-only in this stub, so the size changes only through offsetMin and offsetMax;
        /// Unity's sizeDelta can also be set directly.
        /// </summary>
        public Vector2 sizeDelta { get { return m_SizeDelta; } }

        // The point of the parent's rect that the anchors refer to, in the parent's local space.
        private Vector2 AnchorReference
        {
            get
            {
                if (!(parentTr is RectTransform p)) return Vector2.zero;
                Rect r = p.rect;
                return r.min + r.size * 0.5f;
            }
        }

        public override Vector3 localPosition
        {
            get { Vector2 r = AnchorReference; return new Vector3(r.x + m_AnchoredPosition.x, r.y + m_AnchoredPosition.y, lpos.z); }
            set { m_AnchoredPosition = (Vector2)value - AnchorReference; lpos.z = value.z; }
        }

        public Rect rect { get { return new Rect(-0.5f * m_SizeDelta.x, -0.5f * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); } }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - m_SizeDelta * 0.5f; }
            set
            {
                Vector2 d = value - offsetMin;
                m_SizeDelta -= d;
                m_AnchoredPosition += d * 0.5f;
            }
        }
        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + m_SizeDelta * 0.5f; }
            set
            {
                Vector2 d = value - offsetMax;
                m_SizeDelta += d;
                m_AnchoredPosition += d * 0.5f;
            }
        }

        internal override void CopyFrom(Transform src)
        {
            base.CopyFrom(src);
            if (src is RectTransform r)
            {
                m_AnchoredPosition = r.m_AnchoredPosition;
                m_SizeDelta = r.m_SizeDelta;
            }
        }
    }
}

// Stand-in for Unity's Transform and RectTransform: hierarchy, TRS matrices, and RectTransform's anchor/pivot math.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;
        public bool hasChanged { get; set; } = true;

        internal virtual void CopyFrom(Transform t)
        {
            _go = t._go; m_LocalPosition = t.m_LocalPosition; m_LocalRotation = t.m_LocalRotation; m_LocalScale = t.m_LocalScale;
            _parent = t._parent; _children.AddRange(t._children);
            if (_parent != null) _parent._children[_parent._children.IndexOf(t)] = this;
            foreach (Transform c in _children) c._parent = this;
        }

        public virtual Vector3 localPosition { get => m_LocalPosition; set { m_LocalPosition = value; hasChanged = true; } }
        public Quaternion localRotation { get => m_LocalRotation; set { m_LocalRotation = value; hasChanged = true; } }
        public Vector3 localScale { get => m_LocalScale; set { m_LocalScale = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        internal virtual Matrix4x4 LocalMatrix => Matrix4x4.TRS(localPosition, localRotation, localScale);
        public Matrix4x4 localToWorldMatrix => _parent == null ? LocalMatrix : _parent.localToWorldMatrix * LocalMatrix;
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.localToWorldMatrix.MultiplyPoint3x4(localPosition);
            set => localPosition = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint3x4(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];
        public int GetSiblingIndex() => _parent != null ? _parent._children.IndexOf(this) : (_go._scene?.roots.IndexOf(_go) ?? 0);
        public void SetSiblingIndex(int index)
        {
            IList tList = _parent != null ? (IList)_parent._children : _go._scene?.roots;
            if (tList == null) return;
            object tMe = _parent != null ? (object)this : _go;
            tList.Remove(tMe);
            tList.Insert(Math.Max(0, Math.Min(index, tList.Count)), tMe);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t._parent) if (t == p) return true; return false; }
        /// <summary>
        /// Walks a copy of the children, so reparenting them inside the loop still visits each one,
        /// unlike Unity's live enumeration, which skips some.
        /// </summary>
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        public Transform Find(string aPath)
        {
            Transform t = this;
            foreach (string tName in aPath.Split('/'))
            {
                if (tName.Length == 0) continue;
                t = t._children.Find(c => c.name == tName);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform aParent) => SetParent(aParent, true);
        public void SetParent(Transform aParent, bool worldPositionStays)
        {
            if (aParent == _parent) return;
            Vector3 tPos = position; Quaternion tRot = rotation; Vector3 tScale = lossyScale;
            bool tWas = _go.activeInHierarchy;
            if (_parent != null) _parent._children.Remove(this); else _go._scene?.roots.Remove(_go);
            _parent = aParent;
            if (_parent != null) { _parent._children.Add(this); Engine.SetScene(_go, _parent._go._scene); }
            else { if (_go._scene == null && Engine.NewObjectScene != null) Engine.SetScene(_go, Engine.NewObjectScene); _go._scene?.roots.Add(_go); }
            if (worldPositionStays)
            {
                position = tPos; rotation = tRot;
                Vector3 tParentScale = _parent == null ? Vector3.one : _parent.lossyScale;
                localScale = new Vector3(Div(tScale.x, tParentScale.x), Div(tScale.y, tParentScale.y), Div(tScale.z, tParentScale.z));
            }
            hasChanged = true;
            Engine.ActivityChanged(_go, tWas);
        }
        static float Div(float a, float b) => b == 0 ? a : a / b;
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchoredPosition;
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] float m_PosZ;

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            m_AnchoredPosition = (Vector2)t.m_LocalPosition; m_PosZ = t.m_LocalPosition.z;
        }

        public Vector2 anchorMin { get => m_AnchorMin; set { m_AnchorMin = value; hasChanged = true; } }
        public Vector2 anchorMax { get => m_AnchorMax; set { m_AnchorMax = value; hasChanged = true; } }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set { m_AnchoredPosition = value; hasChanged = true; } }
        public Vector2 sizeDelta { get => m_SizeDelta; set { m_SizeDelta = value; hasChanged = true; } }
        public Vector2 pivot { get => m_Pivot; set { m_Pivot = value; hasChanged = true; } }

        // A screen-space canvas at the root spans the screen, its world units being screen pixels.
        float ScreenScale => _parent == null && _go != null && _go._components.Find(c => c is Canvas) is Canvas c && c.renderMode != RenderMode.WorldSpace ? c.scaleFactor : 0;
        internal override Matrix4x4 LocalMatrix
        {
            get
            {
                float s = ScreenScale;
                if (s == 0) return base.LocalMatrix;
                return Matrix4x4.TRS(new Vector3(Screen.width * m_Pivot.x, Screen.height * m_Pivot.y, 0), Quaternion.identity, new Vector3(s, s, s));
            }
        }

        Rect ParentRect => _parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);
        Vector2 AnchorReference
        {
            get
            {
                Rect p = ParentRect;
                return new Vector2(p.xMin + p.width * Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                                   p.yMin + p.height * Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            }
        }
        public override Vector3 localPosition
        {
            get { Vector2 r = AnchorReference; return new Vector3(r.x + m_AnchoredPosition.x, r.y + m_AnchoredPosition.y, m_PosZ); }
            set { Vector2 r = AnchorReference; anchoredPosition = new Vector2(value.x - r.x, value.y - r.y); m_PosZ = value.z; }
        }

        public Rect rect
        {
            get
            {
                float tScale = ScreenScale;
                if (tScale != 0) return new Rect(-m_Pivot.x * Screen.width / tScale, -m_Pivot.y * Screen.height / tScale, Screen.width / tScale, Screen.height / tScale);
                Rect p = ParentRect;
                Vector2 s = new Vector2(p.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, p.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
                return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y);
            }
        }

        public Vector2 offsetMin
        {
            get => new Vector2(m_AnchoredPosition.x - m_SizeDelta.x * m_Pivot.x, m_AnchoredPosition.y - m_SizeDelta.y * m_Pivot.y);
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta = m_SizeDelta - d;
                anchoredPosition = m_AnchoredPosition + new Vector2(d.x * (1 - m_Pivot.x), d.y * (1 - m_Pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get => new Vector2(m_AnchoredPosition.x + m_SizeDelta.x * (1 - m_Pivot.x), m_AnchoredPosition.y + m_SizeDelta.y * (1 - m_Pivot.y));
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta = m_SizeDelta + d;
                anchoredPosition = m_AnchoredPosition + new Vector2(d.x * m_Pivot.x, d.y * m_Pivot.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect p = ParentRect;
            Vector2 s = m_SizeDelta;
            if (axis == Axis.Horizontal) s.x = size - p.width * (m_AnchorMax.x - m_AnchorMin.x);
            else s.y = size - p.height * (m_AnchorMax.y - m_AnchorMin.y);
            sizeDelta = s;
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
            corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            Matrix4x4 m = localToWorldMatrix;
            for (int i = 0; i < 4; i++) corners[i] = m.MultiplyPoint3x4(corners[i]);
        }
    }
}

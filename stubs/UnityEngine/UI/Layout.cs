// Stand-in for UnityEngine.UI's auto layout: ILayoutElement and friends, LayoutUtility, LayoutRebuilder, LayoutElement,
// Horizontal/Vertical/GridLayoutGroup, ContentSizeFitter and AspectRatioFitter, following Unity's algorithms.
// Unity rebuilds dirty layouts before rendering; here a frame pass rebuilds the layout roots whose inputs changed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }
    public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }
    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    public static class LayoutUtility
    {
        static bool Live(object c) => !(c is Behaviour b) || b.isActiveAndEnabled;

        // The value of the highest-priority enabled ILayoutElement on the object that gives one (>= 0); the largest among equals.
        public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            if (rect == null) return 0;
            float tValue = defaultValue;
            int tPriority = int.MinValue;
            foreach (ILayoutElement e in rect.GetComponents<ILayoutElement>())
            {
                if (!Live(e) || e.layoutPriority < tPriority) continue;
                float v = property(e);
                if (v < 0) continue;
                if (e.layoutPriority > tPriority) { tValue = v; tPriority = e.layoutPriority; }
                else if (v > tValue) tValue = v;
            }
            return tValue;
        }
        public static float GetMinSize(RectTransform rect, int axis) => GetLayoutProperty(rect, e => axis == 0 ? e.minWidth : e.minHeight, 0);
        public static float GetPreferredSize(RectTransform rect, int axis) =>
            Mathf.Max(GetMinSize(rect, axis), GetLayoutProperty(rect, e => axis == 0 ? e.preferredWidth : e.preferredHeight, 0));
        public static float GetFlexibleSize(RectTransform rect, int axis) => GetLayoutProperty(rect, e => axis == 0 ? e.flexibleWidth : e.flexibleHeight, 0);

        internal static T[] Enabled<T>(Component c) => c == null ? new T[0] : c.GetComponents<T>().Where(x => Live(x)).ToArray();
    }

    public static class LayoutRebuilder
    {
#pragma warning disable CA2255
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => Engine.FrameLayout += RebuildScene;
#pragma warning restore CA2255

        // Unity's rebuild: sizes bottom-up (horizontal), placing top-down (horizontal), then the same vertically.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            Calculate(layoutRoot, e => e.CalculateLayoutInputHorizontal());
            Control(layoutRoot, c => c.SetLayoutHorizontal());
            Calculate(layoutRoot, e => e.CalculateLayoutInputVertical());
            Control(layoutRoot, c => c.SetLayoutVertical());
        }

        static void Calculate(RectTransform rect, Action<ILayoutElement> aAction)
        {
            if (rect == null) return;
            ILayoutElement[] tList = LayoutUtility.Enabled<ILayoutElement>(rect);
            if (tList.Length == 0 && rect.GetComponent<ILayoutGroup>() == null) return;
            for (int i = 0; i < rect.childCount; i++) Calculate(rect.GetChild(i) as RectTransform, aAction);
            foreach (ILayoutElement e in tList) aAction(e);
        }

        static void Control(RectTransform rect, Action<ILayoutController> aAction)
        {
            if (rect == null) return;
            ILayoutController[] tList = LayoutUtility.Enabled<ILayoutController>(rect);
            if (tList.Length == 0) return;
            foreach (ILayoutController c in tList) if (c is ILayoutSelfController) aAction(c);
            foreach (ILayoutController c in tList) if (!(c is ILayoutSelfController)) aAction(c);
            for (int i = 0; i < rect.childCount; i++) Control(rect.GetChild(i) as RectTransform, aAction);
        }

        // Unity rebuilds a layout when it is dirtied: sizes, settings, children (added, removed, activated) or their layout
        // sizes change, not positions (code may move a laid-out child and it stays). The frame pass keeps a signature of those
        // inputs for every layout root (the topmost of a chain of parents holding enabled layout groups) and rebuilds on change.
        static Dictionary<RectTransform, int> s_Signatures = new Dictionary<RectTransform, int>();
        static void RebuildScene()
        {
            List<RectTransform> tRoots = new List<RectTransform>();
            foreach (Component c in Engine.SceneComponents(false))
            {
                if (!(c is ILayoutController) || !(c.transform is RectTransform r) || c is Behaviour b && !b.isActiveAndEnabled) continue;
                while (r.parent is RectTransform p && LayoutUtility.Enabled<ILayoutGroup>(p).Length > 0) r = p;
                if (!tRoots.Contains(r)) tRoots.Add(r);
            }
            Dictionary<RectTransform, int> tNext = new Dictionary<RectTransform, int>();
            foreach (RectTransform r in tRoots)
            {
                if (r == null) continue;
                int tSignature = Signature(r);
                // A root seen for the first time, or one whose inputs hash differently from the
                // last frame, is rebuilt at once. The signature is then taken again, so the sizes
                // the rebuild itself wrote become the new baseline and do not start a second
                // rebuild on the next frame.
                if (!s_Signatures.TryGetValue(r, out int tOld) || tOld != tSignature) { ForceRebuildLayoutImmediate(r); tSignature = Signature(r); }
                tNext[r] = tSignature;
            }
            // Only roots found in this frame are kept, so a root that is disabled and later comes
            // back is rebuilt as if it were new.
            s_Signatures = tNext;
        }

        static int Signature(RectTransform rect) { HashCode h = new HashCode(); Sign(rect, ref h); return h.ToHashCode(); }
        static void Sign(RectTransform rect, ref HashCode h)
        {
            h.Add(rect.GetInstanceID()); h.Add(rect.rect.size);
            h.Add(LayoutGroup.Ignored(rect));
            for (int axis = 0; axis < 2; axis++)
            {
                h.Add(LayoutUtility.GetMinSize(rect, axis)); h.Add(LayoutUtility.GetPreferredSize(rect, axis)); h.Add(LayoutUtility.GetFlexibleSize(rect, axis));
            }
            ILayoutController[] tList = LayoutUtility.Enabled<ILayoutController>(rect);
            foreach (ILayoutController c in tList)
                h.Add(c is LayoutGroup g ? g.Settings : c is ContentSizeFitter f ? HashCode.Combine(f.horizontalFit, f.verticalFit)
                    : c is AspectRatioFitter a ? HashCode.Combine(a.aspectMode, a.aspectRatio) : 0);
            // A rect with no enabled layout controller ends the walk, just as Control stops there,
            // so changes below its children leave this signature alone.
            if (tList.Length == 0) return;
            for (int i = 0; i < rect.childCount; i++)
                if (rect.GetChild(i) is RectTransform r && r.gameObject.activeInHierarchy) Sign(r, ref h);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1, m_FlexibleWidth = -1, m_FlexibleHeight = -1;
        [SerializeField] int m_LayoutPriority = 1;
        public virtual bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth { get => m_MinWidth; set => m_MinWidth = value; }
        public virtual float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
        public virtual float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public virtual float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
        public virtual float flexibleWidth { get => m_FlexibleWidth; set => m_FlexibleWidth = value; }
        public virtual float flexibleHeight { get => m_FlexibleHeight; set => m_FlexibleHeight = value; }
        public virtual int layoutPriority { get => m_LayoutPriority; set => m_LayoutPriority = value; }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        Vector2 m_TotalMinSize, m_TotalPreferredSize, m_TotalFlexibleSize;

        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }
        internal virtual int Settings => HashCode.Combine(padding.left, padding.right, padding.top, padding.bottom, m_ChildAlignment);
        protected RectTransform rectTransform => (RectTransform)transform;
        protected List<RectTransform> rectChildren => m_RectChildren;

        // Active RectTransform children, but those whose ILayoutIgnorers all say ignoreLayout (enabled or not, as Unity).
        internal static bool Ignored(RectTransform r) { ILayoutIgnorer[] i = r.GetComponents<ILayoutIgnorer>(); return i.Length > 0 && i.All(x => x.ignoreLayout); }
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            for (int i = 0; i < rectTransform.childCount; i++)
                if (rectTransform.GetChild(i) is RectTransform r && r.gameObject.activeInHierarchy && !Ignored(r)) m_RectChildren.Add(r);
        }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();
        public virtual float minWidth => m_TotalMinSize.x;
        public virtual float preferredWidth => m_TotalPreferredSize.x;
        public virtual float flexibleWidth => m_TotalFlexibleSize.x;
        public virtual float minHeight => m_TotalMinSize.y;
        public virtual float preferredHeight => m_TotalPreferredSize.y;
        public virtual float flexibleHeight => m_TotalFlexibleSize.y;
        public virtual int layoutPriority => 0;

        protected float GetTotalMinSize(int axis) => axis == 0 ? m_TotalMinSize.x : m_TotalMinSize.y;
        protected float GetTotalPreferredSize(int axis) => axis == 0 ? m_TotalPreferredSize.x : m_TotalPreferredSize.y;
        protected float GetTotalFlexibleSize(int axis) => axis == 0 ? m_TotalFlexibleSize.x : m_TotalFlexibleSize.y;
        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            if (axis == 0) { m_TotalMinSize.x = totalMin; m_TotalPreferredSize.x = totalPreferred; m_TotalFlexibleSize.x = totalFlexible; }
            else { m_TotalMinSize.y = totalMin; m_TotalPreferredSize.y = totalPreferred; m_TotalFlexibleSize.y = totalFlexible; }
        }

        protected float GetAlignmentOnAxis(int axis) => axis == 0 ? (int)m_ChildAlignment % 3 * 0.5f : (int)m_ChildAlignment / 3 * 0.5f;
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float tRequired = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            float tAvailable = axis == 0 ? rectTransform.rect.width : rectTransform.rect.height;
            return (axis == 0 ? padding.left : padding.top) + (tAvailable - tRequired) * GetAlignmentOnAxis(axis);
        }

        // Anchors the child to the parent's top-left and places it pos from that edge on the axis (size too when given).
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size = -1)
        {
            if (rect == null) return;
            rect.anchorMin = Vector2.up; rect.anchorMax = Vector2.up;
            Vector2 s = rect.sizeDelta, a = rect.anchoredPosition, p = rect.pivot;
            if (size >= 0) { if (axis == 0) s.x = size; else s.y = size; rect.sizeDelta = s; }
            else size = axis == 0 ? s.x : s.y;
            if (axis == 0) a.x = pos + size * p.x; else a.y = -pos - size * (1 - p.y);
            rect.anchoredPosition = a;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true, m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true, m_ChildControlHeight = true;
        public float spacing { get => m_Spacing; set => m_Spacing = value; }
        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => m_ChildForceExpandWidth = value; }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => m_ChildForceExpandHeight = value; }
        public bool childControlWidth { get => m_ChildControlWidth; set => m_ChildControlWidth = value; }
        public bool childControlHeight { get => m_ChildControlHeight; set => m_ChildControlHeight = value; }
        internal override int Settings => HashCode.Combine(base.Settings, m_Spacing, m_ChildForceExpandWidth, m_ChildForceExpandHeight,
            m_ChildControlWidth, m_ChildControlHeight);

        void GetChildSizes(RectTransform child, int axis, bool controlSize, bool forceExpand, out float min, out float preferred, out float flexible)
        {
            if (!controlSize) { min = preferred = axis == 0 ? child.sizeDelta.x : child.sizeDelta.y; flexible = 0; }
            else { min = LayoutUtility.GetMinSize(child, axis); preferred = LayoutUtility.GetPreferredSize(child, axis); flexible = LayoutUtility.GetFlexibleSize(child, axis); }
            if (forceExpand) flexible = Mathf.Max(flexible, 1);
        }

        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            float tPadding = axis == 0 ? padding.horizontal : padding.vertical;
            bool tControl = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool tExpand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            float tMin = tPadding, tPreferred = tPadding, tFlexible = 0;
            bool tAlongOther = isVertical ^ (axis == 1);
            foreach (RectTransform child in rectChildren)
            {
                GetChildSizes(child, axis, tControl, tExpand, out float min, out float preferred, out float flexible);
                if (tAlongOther)
                {
                    tMin = Mathf.Max(min + tPadding, tMin);
                    tPreferred = Mathf.Max(preferred + tPadding, tPreferred);
                    tFlexible = Mathf.Max(flexible, tFlexible);
                }
                else { tMin += min + spacing; tPreferred += preferred + spacing; tFlexible += flexible; }
            }
            if (!tAlongOther && rectChildren.Count > 0) { tMin -= spacing; tPreferred -= spacing; }
            SetLayoutInputForAxis(tMin, Mathf.Max(tMin, tPreferred), tFlexible, axis);
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            float tSize = axis == 0 ? rectTransform.rect.width : rectTransform.rect.height;
            bool tControl = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool tExpand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            float tAlign = GetAlignmentOnAxis(axis);
            float tPadding = axis == 0 ? padding.horizontal : padding.vertical;
            if (isVertical ^ (axis == 1))
            {
                float tInner = tSize - tPadding;
                foreach (RectTransform child in rectChildren)
                {
                    GetChildSizes(child, axis, tControl, tExpand, out float min, out float preferred, out float flexible);
                    float tRequired = Mathf.Clamp(tInner, min, flexible > 0 ? tSize : preferred);
                    float tStart = GetStartOffset(axis, tRequired);
                    if (tControl) SetChildAlongAxis(child, axis, tStart, tRequired);
                    else SetChildAlongAxis(child, axis, tStart + (tRequired - (axis == 0 ? child.sizeDelta.x : child.sizeDelta.y)) * tAlign);
                }
                return;
            }
            float tPos = axis == 0 ? padding.left : padding.top, tFlexMultiplier = 0;
            float tSurplus = tSize - GetTotalPreferredSize(axis);
            if (tSurplus > 0)
            {
                if (GetTotalFlexibleSize(axis) == 0) tPos = GetStartOffset(axis, GetTotalPreferredSize(axis) - tPadding);
                else if (GetTotalFlexibleSize(axis) > 0) tFlexMultiplier = tSurplus / GetTotalFlexibleSize(axis);
            }
            float tLerp = GetTotalMinSize(axis) == GetTotalPreferredSize(axis) ? 0
                : Mathf.Clamp01((tSize - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));
            foreach (RectTransform child in rectChildren)
            {
                GetChildSizes(child, axis, tControl, tExpand, out float min, out float preferred, out float flexible);
                float tChild = Mathf.Lerp(min, preferred, tLerp) + flexible * tFlexMultiplier;
                if (tControl) SetChildAlongAxis(child, axis, tPos, tChild);
                else SetChildAlongAxis(child, axis, tPos + (tChild - (axis == 0 ? child.sizeDelta.x : child.sizeDelta.y)) * tAlign);
                tPos += tChild + spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, false); }
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, false);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, false);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, false);
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, true); }
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, true);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, true);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, true);
    }

    /// <summary>
    /// Unity's startCorner and startAxis settings are absent here. Cells always fill rows left to
    /// right, starting from the upper left, which matches Unity's defaults of Corner.UpperLeft and
    /// Axis.Horizontal.
    /// </summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] protected Vector2 m_Spacing;
        [SerializeField] protected Constraint m_Constraint;
        [SerializeField] protected int m_ConstraintCount = 2;
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Mathf.Max(1, value); }
        internal override int Settings => HashCode.Combine(base.Settings, m_CellSize, m_Spacing, m_Constraint, m_ConstraintCount);

        int Count => rectChildren.Count;
        int CellsThatFit(float aSize, float aPadding, float aCell, float aSpacing) =>
            aCell + aSpacing <= 0 ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt((aSize - aPadding + aSpacing + 0.001f) / (aCell + aSpacing)));

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            int tMin, tPreferred;
            if (m_Constraint == Constraint.FixedColumnCount) tMin = tPreferred = m_ConstraintCount;
            else if (m_Constraint == Constraint.FixedRowCount) tMin = tPreferred = Mathf.CeilToInt(Count / (float)m_ConstraintCount - 0.001f);
            else { tMin = 1; tPreferred = Mathf.CeilToInt(Mathf.Sqrt(Count)); }
            SetLayoutInputForAxis(padding.horizontal + (m_CellSize.x + m_Spacing.x) * tMin - m_Spacing.x,
                                  padding.horizontal + (m_CellSize.x + m_Spacing.x) * tPreferred - m_Spacing.x, -1, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            int tRows;
            if (m_Constraint == Constraint.FixedColumnCount) tRows = Mathf.CeilToInt(Count / (float)m_ConstraintCount - 0.001f);
            else if (m_Constraint == Constraint.FixedRowCount) tRows = m_ConstraintCount;
            else tRows = Mathf.CeilToInt(Count / (float)CellsThatFit(rectTransform.rect.width, padding.horizontal, m_CellSize.x, m_Spacing.x));
            float tSpace = padding.vertical + (m_CellSize.y + m_Spacing.y) * tRows - m_Spacing.y;
            SetLayoutInputForAxis(tSpace, tSpace, -1, 1);
        }

        // Horizontal pass sizes the cells; vertical pass places them, row by row from the upper left.
        public override void SetLayoutHorizontal()
        {
            foreach (RectTransform r in rectChildren) { r.anchorMin = Vector2.up; r.anchorMax = Vector2.up; r.sizeDelta = m_CellSize; }
        }

        public override void SetLayoutVertical()
        {
            int tX = 1, tY = 1;
            if (m_Constraint == Constraint.FixedColumnCount) { tX = m_ConstraintCount; if (Count > tX) tY = Count / tX + (Count % tX > 0 ? 1 : 0); }
            else if (m_Constraint == Constraint.FixedRowCount) { tY = m_ConstraintCount; if (Count > tY) tX = Count / tY + (Count % tY > 0 ? 1 : 0); }
            else
            {
                tX = CellsThatFit(rectTransform.rect.width, padding.horizontal, m_CellSize.x, m_Spacing.x);
                tY = CellsThatFit(rectTransform.rect.height, padding.vertical, m_CellSize.y, m_Spacing.y);
            }
            int tActualX = Mathf.Clamp(tX, 1, Count), tActualY = Mathf.Clamp(tY, 1, Mathf.CeilToInt(Count / (float)tX));
            float tStartX = GetStartOffset(0, tActualX * m_CellSize.x + (tActualX - 1) * m_Spacing.x);
            float tStartY = GetStartOffset(1, tActualY * m_CellSize.y + (tActualY - 1) * m_Spacing.y);
            for (int i = 0; i < Count; i++)
            {
                int x = i % tX, y = i / tX;
                SetChildAlongAxis(rectChildren[i], 0, tStartX + (m_CellSize.x + m_Spacing.x) * x, m_CellSize.x);
                SetChildAlongAxis(rectChildren[i], 1, tStartY + (m_CellSize.y + m_Spacing.y) * y, m_CellSize.y);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        [SerializeField] protected FitMode m_HorizontalFit, m_VerticalFit;
        public FitMode horizontalFit { get => m_HorizontalFit; set => m_HorizontalFit = value; }
        public FitMode verticalFit { get => m_VerticalFit; set => m_VerticalFit = value; }

        void Fit(int axis)
        {
            FitMode tFit = axis == 0 ? m_HorizontalFit : m_VerticalFit;
            if (tFit == FitMode.Unconstrained) return;
            RectTransform r = (RectTransform)transform;
            r.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, tFit == FitMode.MinSize ? LayoutUtility.GetMinSize(r, axis) : LayoutUtility.GetPreferredSize(r, axis));
        }
        public virtual void SetLayoutHorizontal() => Fit(0);
        public virtual void SetLayoutVertical() => Fit(1);
    }

    // Keeps its rect at aspectRatio (width / height): on enable, when changed, and in each layout pass.
    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour, ILayoutSelfController
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
        [SerializeField] AspectMode m_AspectMode;
        [SerializeField] float m_AspectRatio = 1;
        public AspectMode aspectMode { get => m_AspectMode; set { m_AspectMode = value; UpdateRect(); } }
        public float aspectRatio { get => m_AspectRatio; set { m_AspectRatio = value; UpdateRect(); } }

        protected override void OnEnable() => UpdateRect();
        public virtual void SetLayoutHorizontal() => UpdateRect();
        public virtual void SetLayoutVertical() => UpdateRect();

        void UpdateRect()
        {
            if (!IsActive()) return;
            RectTransform r = (RectTransform)transform;
            switch (m_AspectMode)
            {
                case AspectMode.HeightControlsWidth: r.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, r.rect.height * m_AspectRatio); break;
                case AspectMode.WidthControlsHeight: r.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, r.rect.width / m_AspectRatio); break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    // A rect with no parent is still set to stretched anchors with a zero position
                    // and size delta here, while Unity leaves such a rect untouched. A parent
                    // without a RectTransform gives a zero size in both.
                    Vector2 p = r.parent is RectTransform tParent ? tParent.rect.size : Vector2.zero;
                    r.anchorMin = Vector2.zero; r.anchorMax = Vector2.one; r.anchoredPosition = Vector2.zero;
                    r.sizeDelta = (p.y * m_AspectRatio < p.x) ^ (m_AspectMode == AspectMode.FitInParent)
                        ? new Vector2(0, p.x / m_AspectRatio - p.y) : new Vector2(p.y * m_AspectRatio - p.x, 0);
                    break;
            }
        }
    }
}

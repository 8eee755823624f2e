// Stand-in for UnityEngine.UI.ScrollRect, following Unity's with its defaults (Elastic, elasticity 0.1, deceleration 0.135, scrollbars
// shown while their axis is enabled): dragging moves the content with the pointer (rubber band past the edges), LateUpdate applies
// elasticity/inertia, normalized positions come from content vs view bounds.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's ScrollRect also handles the mouse wheel through IScrollHandler, but this stub has no
    /// OnScroll, so wheel events never move the content.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// These are constants here, whereas Unity lets each ScrollRect set elasticity and
        /// decelerationRate; the movement type is likewise always Elastic, with no Unrestricted or
        /// Clamped mode.
        /// </summary>
        const float Elasticity = 0.1f, DecelerationRate = 0.135f;
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content, m_Viewport;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] Scrollbar m_HorizontalScrollbar, m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        Vector2 m_PointerStartLocalCursor, m_ContentStartPosition, m_Velocity, m_PrevPosition;
        Bounds m_ContentBounds, m_ViewBounds, m_PrevContentBounds, m_PrevViewBounds, m_ContentRect, m_PrevContentRect;
        bool m_Dragging;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public bool inertia { get => m_Inertia; set => m_Inertia = value; }
        /// <summary>
        /// Unity lets code assign both scrollbars, but here they are read-only, so they can only
        /// come from serialized data.
        /// </summary>
        public Scrollbar horizontalScrollbar => m_HorizontalScrollbar;
        public Scrollbar verticalScrollbar => m_VerticalScrollbar;
        public ScrollRectEvent onValueChanged => m_OnValueChanged;
        public Vector2 velocity => m_Velocity;
        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        /// <summary>
        /// Unity also lets code set normalizedPosition; here only the per-axis properties can write
        /// it.
        /// </summary>
        public Vector2 normalizedPosition => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
        public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }

        protected override void OnEnable()
        {
            if (m_Content != null) { UpdateBounds(); UpdatePrevData(); }
        }
        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            UpdateBounds();
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out Vector2 tCursor)) return;
            UpdateBounds();
            Vector2 tPos = m_ContentStartPosition + tCursor - m_PointerStartLocalCursor;
            Vector2 tOffset = CalculateOffset(tPos - m_Content.anchoredPosition);
            tPos += tOffset;
            if (tOffset.x != 0) tPos.x -= RubberDelta(tOffset.x, m_ViewBounds.size.x);
            if (tOffset.y != 0) tPos.y -= RubberDelta(tOffset.y, m_ViewBounds.size.y);
            SetContentAnchoredPosition(tPos);
        }

        static float RubberDelta(float aOver, float aViewSize) => (1 - 1 / (Mathf.Abs(aOver) * 0.55f / aViewSize + 1)) * aViewSize * Mathf.Sign(aOver);

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
            if (position != m_Content.anchoredPosition) { m_Content.anchoredPosition = position; UpdateBounds(); }
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            // Unity rebuilds any pending canvas layout before measuring; this stub measures the
            // rects as they currently stand.
            UpdateBounds();
            float dt = Time.unscaledDeltaTime;
            Vector2 tOffset = CalculateOffset(Vector2.zero);
            if (!m_Dragging && (tOffset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                Vector2 tPos = m_Content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    float tOff = axis == 0 ? tOffset.x : tOffset.y, v = axis == 0 ? m_Velocity.x : m_Velocity.y, p = axis == 0 ? tPos.x : tPos.y;
                    if (tOff != 0)
                    {
                        p = Mathf.SmoothDamp(p, p + tOff, ref v, Elasticity, Mathf.Infinity, dt);
                        if (Mathf.Abs(v) < 1) v = 0;
                    }
                    else if (m_Inertia)
                    {
                        v *= Mathf.Pow(DecelerationRate, dt);
                        if (Mathf.Abs(v) < 1) v = 0;
                        p += v * dt;
                    }
                    else v = 0;
                    if (axis == 0) { tPos.x = p; m_Velocity.x = v; } else { tPos.y = p; m_Velocity.y = v; }
                }
                SetContentAnchoredPosition(tPos);
            }
            if (m_Dragging && m_Inertia && dt > 0)
                m_Velocity = Vector2.Lerp(m_Velocity, (m_Content.anchoredPosition - m_PrevPosition) / dt, dt * 10);
            if (m_ViewBounds != m_PrevViewBounds || m_ContentBounds != m_PrevContentBounds || m_ContentRect != m_PrevContentRect || m_Content.anchoredPosition != m_PrevPosition)
            {
                m_OnValueChanged.Invoke(normalizedPosition);
                UpdatePrevData();
            }
            // Only the active state follows the axis flag. Unity also writes each scrollbar's size
            // and value from the bounds, and reads the scrollbar's value back as a scroll
            // position; neither happens here.
            ShowScrollbar(m_HorizontalScrollbar, m_Horizontal);
            ShowScrollbar(m_VerticalScrollbar, m_Vertical);
        }

        void UpdatePrevData() { m_PrevPosition = m_Content.anchoredPosition; m_PrevViewBounds = m_ViewBounds; m_PrevContentBounds = m_ContentBounds; m_PrevContentRect = m_ContentRect; }

        static void ShowScrollbar(Scrollbar aBar, bool aShow)
        {
            if (aBar != null && aBar.gameObject.activeSelf != aShow) aBar.gameObject.SetActive(aShow);
        }

        float GetNormalizedPosition(int axis)
        {
            UpdateBounds();
            float c = axis == 0 ? m_ContentBounds.size.x : m_ContentBounds.size.y, v = axis == 0 ? m_ViewBounds.size.x : m_ViewBounds.size.y;
            float cMin = axis == 0 ? m_ContentBounds.min.x : m_ContentBounds.min.y, vMin = axis == 0 ? m_ViewBounds.min.x : m_ViewBounds.min.y;
            if (c <= v || Mathf.Approximately(c, v)) return vMin > cMin ? 1 : 0;
            return (vMin - cMin) / (c - v);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            UpdateBounds();
            float tHidden = axis == 0 ? m_ContentBounds.size.x - m_ViewBounds.size.x : m_ContentBounds.size.y - m_ViewBounds.size.y;
            float tMin = (axis == 0 ? m_ViewBounds.min.x : m_ViewBounds.min.y) - value * tHidden;
            Vector2 a = m_Content.anchoredPosition;
            float tNew = (axis == 0 ? a.x : a.y) + tMin - (axis == 0 ? m_ContentBounds.min.x : m_ContentBounds.min.y);
            if (Mathf.Abs((axis == 0 ? a.x : a.y) - tNew) <= 0.01f) return;
            if (axis == 0) { a.x = tNew; m_Velocity.x = 0; } else { a.y = tNew; m_Velocity.y = 0; }
            m_Content.anchoredPosition = a;
            UpdateBounds();
        }

        // View and content bounds in the view's space (the content's own rect is kept too: a list that grows or shrinks inside the view
        // changes the value once); a content smaller than the view counts as the view's size (grown from
        // its pivot). (Unity's extra Clamped adjustment here has no effect, so it is left out.)
        protected void UpdateBounds()
        {
            Rect r = viewRect.rect;
            m_ViewBounds = new Bounds(r.center, r.size);
            m_ContentBounds = m_ContentRect = GetBounds();
            if (m_Content == null) return;
            Vector3 tSize = m_ContentBounds.size, tCenter = m_ContentBounds.center;
            Vector2 tPivot = m_Content.pivot;
            AdjustBounds(ref m_ViewBounds, tPivot, ref tSize, ref tCenter);
            m_ContentBounds.size = tSize; m_ContentBounds.center = tCenter;
        }

        static void AdjustBounds(ref Bounds aView, Vector2 aPivot, ref Vector3 aSize, ref Vector3 aCenter)
        {
            Vector3 tExcess = aView.size - aSize;
            if (tExcess.x > 0) { aCenter.x -= tExcess.x * (aPivot.x - 0.5f); aSize.x = aView.size.x; }
            if (tExcess.y > 0) { aCenter.y -= tExcess.y * (aPivot.y - 0.5f); aSize.y = aView.size.y; }
        }

        Bounds GetBounds()
        {
            if (m_Content == null) return new Bounds();
            Vector3[] c = new Vector3[4];
            m_Content.GetWorldCorners(c);
            Matrix4x4 m = viewRect.worldToLocalMatrix;
            Vector3 tMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), tMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            foreach (Vector3 w in c) { Vector3 v = m.MultiplyPoint3x4(w); tMin = Vector3.Min(v, tMin); tMax = Vector3.Max(v, tMax); }
            Bounds b = new Bounds(tMin, Vector3.zero);
            b.Encapsulate(tMax);
            return b;
        }

        Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 tOffset = Vector2.zero;
            Vector2 tMin = m_ContentBounds.min, tMax = m_ContentBounds.max;
            if (m_Horizontal)
            {
                float tMinOff = m_ViewBounds.min.x - (tMin.x + delta.x), tMaxOff = m_ViewBounds.max.x - (tMax.x + delta.x);
                if (tMinOff < -0.001f) tOffset.x = tMinOff; else if (tMaxOff > 0.001f) tOffset.x = tMaxOff;
            }
            if (m_Vertical)
            {
                float tMinOff = m_ViewBounds.min.y - (tMin.y + delta.y), tMaxOff = m_ViewBounds.max.y - (tMax.y + delta.y);
                if (tMaxOff > 0.001f) tOffset.y = tMaxOff; else if (tMinOff < -0.001f) tOffset.y = tMinOff;
            }
            return tOffset;
        }
    }
}

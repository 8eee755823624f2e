// Stand-in for Unity's Canvas, CanvasGroup and CanvasRenderer. A screen-space canvas at the root of a hierarchy
// spans the screen: its world units are screen pixels divided by nothing (scaleFactor scales it), as on an overlay canvas.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        [SerializeField] float m_ScaleFactor = 1;
        [SerializeField] Camera m_Camera;
        [SerializeField] int m_SortingOrder;
        public float referencePixelsPerUnit = 100;
        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = value <= 0 ? 1 : value; }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>(true) == null;
        public Canvas rootCanvas { get { Canvas c = this; for (Transform t = transform.parent; t != null; t = t.parent) { Canvas p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }

    public sealed class CanvasRenderer : Component
    {
    }
}

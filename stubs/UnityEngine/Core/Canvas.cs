// Stand-in for Unity's Canvas, CanvasGroup and CanvasRenderer. A screen-space canvas at the root of a hierarchy
// spans the screen: its world units are screen pixels divided by nothing (scaleFactor scales it), as on an overlay canvas.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum AdditionalCanvasShaderChannels { None = 0 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        [SerializeField] float m_ScaleFactor = 1;
        [SerializeField] Camera m_Camera;
        [SerializeField] int m_SortingOrder;
        [SerializeField] bool m_OverrideSorting;
        public float planeDistance = 100;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        public bool pixelPerfect;
        public float referencePixelsPerUnit = 100;
        public AdditionalCanvasShaderChannels additionalShaderChannels;
        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = value <= 0 ? 1 : value; }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>(true) == null;
        public Canvas rootCanvas { get { Canvas c = this; for (Transform t = transform.parent; t != null; t = t.parent) { Canvas p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; } }
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }

    public sealed class CanvasRenderer : Component
    {
        public bool cullTransparentMesh;
        float _alpha = 1;
        public float GetAlpha() => _alpha;
        public void SetAlpha(float alpha) => _alpha = alpha;
    }
}

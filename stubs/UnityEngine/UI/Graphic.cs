// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, Image, Mask, RectMask2D, GraphicRaycaster and CanvasScaler. Nothing is drawn:
// graphics keep their state for raycasts, layout and the player's screen print.
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;
        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public static Material defaultGraphicMaterial => s_DefaultUI ??= new Material(Shader.Find("UI/Default"));
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material material { get => m_Material != null ? m_Material : defaultGraphicMaterial; set => m_Material = value; }
        // The nearest active and enabled Canvas above (or on) this object.
        public Canvas canvas => GetComponentsInParent<Canvas>().FirstOrDefault(c => c.isActiveAndEnabled);
        public RectTransform rectTransform => transform as RectTransform;
    }

    // The graphics here (Image, Text, TMP_Text) all give layout their preferred size, with no minimum and no flexible size.
    public abstract class MaskableGraphic : Graphic, ILayoutElement
    {
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        public abstract float preferredWidth { get; }
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public abstract float preferredHeight { get; }
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        [SerializeField] bool m_PreserveAspect;
        [SerializeField] float m_FillAmount = 1;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        // Sprite pixels per canvas unit, as Unity's Image.pixelsPerUnit.
        float PixelsPerUnit => (m_Sprite != null ? m_Sprite.pixelsPerUnit : 100) / (canvas != null ? canvas.referencePixelsPerUnit : 100);

        public void SetNativeSize()
        {
            Sprite s = m_Sprite;
            if (s == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height) / PixelsPerUnit;
        }

        // Preferred size is the sprite's size (sliced and tiled: their borders, none on these sprites).
        float Preferred(bool aWidth)
        {
            Sprite s = m_Sprite;
            if (s == null || m_Type == Type.Sliced || m_Type == Type.Tiled) return 0;
            return (aWidth ? s.rect.width : s.rect.height) / PixelsPerUnit;
        }
        public override float preferredWidth => Preferred(true);
        public override float preferredHeight => Preferred(false);
    }

    // Mask and RectMask2D clip raycasts of their children (and of the mask's own graphic) to their rect.
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        [SerializeField] bool m_ShowMaskGraphic = true;
        public bool showMaskGraphic { get => m_ShowMaskGraphic; set => m_ShowMaskGraphic = value; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour { }

    // Component only: every canvas is raycast by the EventSystem.
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour { }

    // Sets its (root) Canvas's scaleFactor and referencePixelsPerUnit from the screen, as Unity's does on enable and each frame,
    // with Unity's defaults for what nothing sets here: scale factor 1, 100 pixels per unit, match 0 (width), points at 96 DPI.
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] ScaleMode m_UiScaleMode;
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] ScreenMatchMode m_ScreenMatchMode;

        public ScaleMode uiScaleMode { get => m_UiScaleMode; set => m_UiScaleMode = value; }
        public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
        public ScreenMatchMode screenMatchMode { get => m_ScreenMatchMode; set => m_ScreenMatchMode = value; }

        protected override void OnEnable() => Handle();
        protected virtual void Update() => Handle();
        protected override void OnDisable() => Set(1, 100);

        void Handle()
        {
            Canvas c = GetComponent<Canvas>();
            if (c == null || !c.isRootCanvas || c.renderMode == RenderMode.WorldSpace) return;
            switch (m_UiScaleMode)
            {
                case ScaleMode.ConstantPixelSize: Set(1, 100); break;
                case ScaleMode.ScaleWithScreenSize:
                    float x = Screen.width / m_ReferenceResolution.x, y = Screen.height / m_ReferenceResolution.y;
                    Set(m_ScreenMatchMode == ScreenMatchMode.Expand ? Mathf.Min(x, y) : m_ScreenMatchMode == ScreenMatchMode.Shrink ? Mathf.Max(x, y) : x, 100);
                    break;
                case ScaleMode.ConstantPhysicalSize:
                    Set((Screen.dpi == 0 ? 96 : Screen.dpi) / 72, 100 * 72 / 96f);
                    break;
            }
        }

        void Set(float aScale, float aPixelsPerUnit)
        {
            Canvas c = GetComponent<Canvas>();
            if (c == null) return;
            c.scaleFactor = aScale;
            c.referencePixelsPerUnit = aPixelsPerUnit;
        }
    }
}

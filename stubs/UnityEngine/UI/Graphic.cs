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
        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] bool m_Maskable = true;
        public bool maskable { get => m_Maskable; set => m_Maskable = value; }
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        [SerializeField] bool m_PreserveAspect;
        [SerializeField] float m_FillAmount = 1;
        Sprite m_OverrideSprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set => m_OverrideSprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        // Sprite pixels per canvas unit, as Unity's Image.pixelsPerUnit.
        float PixelsPerUnit => (overrideSprite != null ? overrideSprite.pixelsPerUnit : 100) / (canvas != null ? canvas.referencePixelsPerUnit : 100);

        public void SetNativeSize()
        {
            Sprite s = overrideSprite;
            if (s == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height) / PixelsPerUnit;
        }

        // Preferred size is the sprite's size (sliced and tiled: their borders, none on these sprites).
        float Preferred(bool aWidth)
        {
            Sprite s = overrideSprite;
            if (s == null || m_Type == Type.Sliced || m_Type == Type.Tiled) return 0;
            return (aWidth ? s.rect.width : s.rect.height) / PixelsPerUnit;
        }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        public virtual float preferredWidth => Preferred(true);
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight => Preferred(false);
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;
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

    // Sets its (root) Canvas's scaleFactor and referencePixelsPerUnit from the screen, as Unity's does on enable and each frame.
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public enum Unit { Centimeters, Millimeters, Inches, Points, Picas }

        [SerializeField] ScaleMode m_UiScaleMode;
        [SerializeField] float m_ReferencePixelsPerUnit = 100;
        [SerializeField] float m_ScaleFactor = 1;
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] ScreenMatchMode m_ScreenMatchMode;
        [SerializeField] float m_MatchWidthOrHeight;
        [SerializeField] Unit m_PhysicalUnit = Unit.Points;
        [SerializeField] float m_FallbackScreenDPI = 96;
        [SerializeField] float m_DefaultSpriteDPI = 96;

        public ScaleMode uiScaleMode { get => m_UiScaleMode; set => m_UiScaleMode = value; }
        public float referencePixelsPerUnit { get => m_ReferencePixelsPerUnit; set => m_ReferencePixelsPerUnit = value; }
        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = Mathf.Max(0.01f, value); }
        public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
        public ScreenMatchMode screenMatchMode { get => m_ScreenMatchMode; set => m_ScreenMatchMode = value; }
        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set => m_MatchWidthOrHeight = value; }
        public Unit physicalUnit { get => m_PhysicalUnit; set => m_PhysicalUnit = value; }
        public float fallbackScreenDPI { get => m_FallbackScreenDPI; set => m_FallbackScreenDPI = value; }
        public float defaultSpriteDPI { get => m_DefaultSpriteDPI; set => m_DefaultSpriteDPI = Mathf.Max(1, value); }

        protected override void OnEnable() => Handle();
        protected virtual void Update() => Handle();
        protected override void OnDisable() => Set(1, 100);

        void Handle()
        {
            Canvas c = GetComponent<Canvas>();
            if (c == null || !c.isRootCanvas || c.renderMode == RenderMode.WorldSpace) return;
            switch (m_UiScaleMode)
            {
                case ScaleMode.ConstantPixelSize: Set(m_ScaleFactor, m_ReferencePixelsPerUnit); break;
                case ScaleMode.ScaleWithScreenSize:
                    Vector2 s = new Vector2(Screen.width, Screen.height);
                    float tScale = m_ScreenMatchMode == ScreenMatchMode.Expand ? Mathf.Min(s.x / m_ReferenceResolution.x, s.y / m_ReferenceResolution.y)
                        : m_ScreenMatchMode == ScreenMatchMode.Shrink ? Mathf.Max(s.x / m_ReferenceResolution.x, s.y / m_ReferenceResolution.y)
                        : Mathf.Pow(2, Mathf.Lerp(Mathf.Log(s.x / m_ReferenceResolution.x, 2), Mathf.Log(s.y / m_ReferenceResolution.y, 2), m_MatchWidthOrHeight));
                    Set(tScale, m_ReferencePixelsPerUnit);
                    break;
                case ScaleMode.ConstantPhysicalSize:
                    float tDpi = Screen.dpi == 0 ? m_FallbackScreenDPI : Screen.dpi;
                    float tTarget = m_PhysicalUnit == Unit.Centimeters ? 2.54f : m_PhysicalUnit == Unit.Millimeters ? 25.4f
                        : m_PhysicalUnit == Unit.Inches ? 1 : m_PhysicalUnit == Unit.Points ? 72 : 6;
                    Set(tDpi / tTarget, m_ReferencePixelsPerUnit * tTarget / m_DefaultSpriteDPI);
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

// Stand-in for TextMesh Pro's text (TMPro): TMP_Text, TextMeshProUGUI, TextMeshPro, textInfo with links, TMP_TextUtilities.
// Layout by TextLayout, recomputed lazily when text, settings or rect change.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        [SerializeField] float m_fontSize = 36;
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        [field: SerializeField] public TMP_FontAsset font { get; set; }
        [field: SerializeField] public FontStyles fontStyle { get; set; }
        // While auto sizing, the size the text was fitted at (as TMP reports it).
        public float fontSize { get => enableAutoSizing ? Layout.size : m_fontSize; set => m_fontSize = value; }
        [field: SerializeField] public float fontSizeMin { get; set; } = 18;
        [field: SerializeField] public float fontSizeMax { get; set; } = 72;
        [field: SerializeField] public bool enableAutoSizing { get; set; }
        [field: SerializeField] public float lineSpacing { get; set; }
        [field: SerializeField] public bool richText { get; set; } = true;
        [field: SerializeField] public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        [field: SerializeField] public bool enableWordWrapping { get; set; } = true;
        [field: SerializeField] public TextOverflowModes overflowMode { get; set; }
        [field: SerializeField] public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);

        internal virtual float Unit => 1;   // local units per font-size unit
        TextLayout _layout;
        object _key;
        TMP_TextInfo _info;
        Rect Area => transform is RectTransform t ? t.rect : default;

        TextLayout Make(float aSize, bool aWrap, Rect r) => TextLayout.Make(m_text, richText, fontStyle, aSize, Unit, 1, lineSpacing * 0.01f * aSize,
            aWrap && enableWordWrapping ? r.width : float.PositiveInfinity, r, TextLayout.Align(alignment));

        TextLayout Layout
        {
            get
            {
                Rect r = Area;
                object k = (m_text, m_fontSize, fontSizeMin, fontSizeMax, enableAutoSizing, lineSpacing, richText, fontStyle, alignment, enableWordWrapping, r);
                if (_layout != null && k.Equals(_key)) return _layout;
                _key = k;
                _info = null;
                return _layout = enableAutoSizing ? TextLayout.Fit(s => Make(s, true, r), fontSizeMin, fontSizeMax, r) : Make(m_fontSize, true, r);
            }
        }

        public void ForceMeshUpdate() => _layout = null;
        public TMP_TextInfo textInfo { get { TextLayout l = Layout; return _info ??= new TMP_TextInfo(l); } }
        public float renderedWidth => Layout.width;

        float BaseSize => enableAutoSizing ? fontSizeMax : m_fontSize;
        public override float preferredWidth => Make(BaseSize, false, Area).width;
        public override float preferredHeight => Make(BaseSize, true, Area).height;
    }

    public class TextMeshProUGUI : TMP_Text { }

    // The world-space text: TMP draws it a tenth of the canvas size per font-size unit.
    [RequireComponent(typeof(RectTransform))]
    public class TextMeshPro : TMP_Text
    {
        internal override float Unit => 0.1f;
    }

    public class TMP_TextInfo
    {
        public int linkCount;
        public TMP_LinkInfo[] linkInfo;
        internal Rect[] boxes;

        internal TMP_TextInfo(TextLayout l)
        {
            linkCount = l.links.Count; boxes = l.boxes;
            linkInfo = l.links.ConvertAll(k => new TMP_LinkInfo
            {
                linkIdLength = k.id.Length, linkID = k.id.ToCharArray(), linkTextfirstCharacterIndex = k.first, linkTextLength = k.length
            }).ToArray();
        }
    }

    // linkID is a public char[] as in the TMP version the code was written for.
    public struct TMP_LinkInfo
    {
        public int linkIdLength, linkTextfirstCharacterIndex, linkTextLength;
        public char[] linkID;
    }

    public static class TMP_TextUtilities
    {
        // The index of the link whose character boxes hold the screen point, else -1. On a screen-space canvas
        // world units are screen pixels; a world-space text is reached through the camera.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            TMP_TextInfo tInfo = text.textInfo;
            Canvas c = text.GetComponentInParent<Canvas>();
            if ((c == null || c.rootCanvas.renderMode == RenderMode.WorldSpace) && camera != null)
            {
                position.z = Vector3.Dot(text.transform.position - camera.transform.position, camera.transform.forward);
                position = camera.ScreenToWorldPoint(position);
            }
            Vector3 p = text.transform.InverseTransformPoint(position);
            for (int i = 0; i < tInfo.linkCount; i++)
            {
                TMP_LinkInfo l = tInfo.linkInfo[i];
                for (int j = l.linkTextfirstCharacterIndex; j < l.linkTextfirstCharacterIndex + l.linkTextLength; j++)
                    if (tInfo.boxes[j].Contains(p)) return i;
            }
            return -1;
        }
    }
}

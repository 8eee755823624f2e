// Stand-in for UnityEngine.UI.Text (legacy text): its settings, measured by TextLayout for layout (preferred size).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        [field: SerializeField] public Font font { get; set; }
        [field: SerializeField] public FontStyle fontStyle { get; set; }
        [field: SerializeField] public int fontSize { get; set; } = 14;
        [field: SerializeField] public float lineSpacing { get; set; } = 1;
        [field: SerializeField] public bool supportRichText { get; set; } = true;
        [field: SerializeField] public TextAnchor alignment { get; set; }
        [field: SerializeField] public bool alignByGeometry { get; set; }
        [field: SerializeField] public HorizontalWrapMode horizontalOverflow { get; set; }
        [field: SerializeField] public VerticalWrapMode verticalOverflow { get; set; }
        [field: SerializeField] public bool resizeTextForBestFit { get; set; }
        [field: SerializeField] public int resizeTextMinSize { get; set; } = 10;
        [field: SerializeField] public int resizeTextMaxSize { get; set; } = 40;

        TextLayout Make(bool aWrap)
        {
            Rect r = transform is RectTransform t ? t.rect : default;
            // fontStyle goes in as 0, so bold or italic text measures like normal text, while
            // Unity measures the styled glyphs.
            return TextLayout.Make(m_Text, supportRichText, 0, fontSize, 1, lineSpacing, 0,
                aWrap && horizontalOverflow == HorizontalWrapMode.Wrap ? r.width : float.PositiveInfinity, r, TextLayout.Align(alignment));
        }

        public override float preferredWidth => Make(false).width;
        public override float preferredHeight => Make(true).height;
    }
}

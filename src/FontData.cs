/*
 * Holds a reusable text style as an asset and copies it onto legacy Text, TextMeshPro and
 * TextMeshProUGUI components. Each Apply overload sets font, size, spacing, alignment, wrapping,
 * best-fit, color, material and style from the fields. Player settings in SaveData override some
 * of these when useSavedConfig and the matching flag are set, and sizes are scaled by the
 * GlobalValues mobile multiplier. Every styled component is remembered in a runtime list, so
 * Reapply can restyle all of them after Clean drops destroyed ones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[CreateAssetMenu(menuName = "Data/Font Data")]
public class FontData : ScriptableObject
{
    /// <summary>
    /// Master switch: each useSaved flag below, and the saved smallCaps setting, takes effect only
    /// when this is also true.
    /// </summary>
    public bool useSavedConfig = false;
    public bool useSavedColor = false;
    public bool useSavedFont = false;
    public bool useSavedFontSize = false;

    [Header("Character")]
    public Font font;
    public TMP_FontAsset tmpFont;
    public int fontSize = 12;
    public bool richText = false;
    public bool bold = false;
    public bool italic = false;
    public bool underline = false;
    public bool upperCase = false;
    public bool lowerCase = false;
    public bool smallCaps = false;

    [Header("Paragraph")]
    public bool applyFontSize = true;
    public TextAnchor alignment;
    public TextAlignmentOptions tmpAlignment;
    public bool alignByGeometry = false;
    public HorizontalWrapMode horizontalOverflow;
    public VerticalWrapMode verticalOverflow;
    public TextOverflowModes tmpOverflowMode = TextOverflowModes.Overflow;
    public float lineSpacing = 1;
    public bool applyBestFit = true;
    public bool bestFit = false;
    public int minSize;
    public int maxSize;
    /// <summary>
    /// Used only together with useSavedConfig and useSavedColor. In that case color is ignored and
    /// the book's day or night font color is chosen.
    /// </summary>
    public bool useNightColor = false;
    public Color color;
    public Material material;
    public bool raycastTarget;

    /// <summary>
    /// These runtime registries are kept out of the asset. They start null and are created on the
    /// first Apply of their kind.
    /// </summary>
    [System.NonSerialized]
    List<Text> _texts;

    [System.NonSerialized]
    List<TextMeshPro> _tmps;

    [System.NonSerialized]
    List<TextMeshProUGUI> _tmpGuis;

    public void Apply(Text aText)
    {
        // The saved font name is looked up first; when GetFontAsset returns null, the preset's own
        // font is used.
        if (useSavedConfig && useSavedFont)
        {
            var fontAsset = GlobalValues.GetFontAsset(SaveData.Inst.font);
            if (fontAsset != null)
            {
                aText.font = fontAsset;
            }
            else
            {
                aText.font = font;
            }
        }
        else
        {
            aText.font = font;
        }
        
        // Style is reset first so that an earlier bold or italic does not linger when both flags
        // are now off.
        aText.fontStyle = FontStyle.Normal;
        if (bold && italic)
        {
            aText.fontStyle = FontStyle.BoldAndItalic;
        }
        else if (bold)
        {
            aText.fontStyle = FontStyle.Bold;
        }
        else if (italic)
        {
            aText.fontStyle = FontStyle.Italic;
        }

        // Unlike the TextMeshPro overloads, this changes the case of the text content itself. The
        // lowerCase step runs afterwards, so with both flags set the text ends up lowercase, and
        // the changed string stays changed on later calls.
        if (smallCaps || upperCase || (useSavedConfig && SaveData.Inst.smallCaps))
        {
            aText.text = aText.text.ToUpper();
        }
        if (lowerCase)
        {
            aText.text = aText.text.ToLower();
        }

        if (applyFontSize)
        {
            // Example: fontSize 12 with a multiplier of 1.5 rounds to 18, and a saved fontSizeMod
            // of 2 makes 20. The modifier is added after rounding.
            aText.fontSize = Mathf.RoundToInt(fontSize * GlobalValues.Inst.MobileFontMultiplier) + ((useSavedConfig && useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0);
            
        }
        aText.lineSpacing = lineSpacing;
        aText.supportRichText = richText;
        aText.alignment = alignment;
        aText.alignByGeometry = alignByGeometry;
        aText.horizontalOverflow = horizontalOverflow;
        aText.verticalOverflow = verticalOverflow;
        // Min and max get the same saved modifier, so the best-fit range shifts along with the
        // chosen font size.
        if (applyBestFit)
        {
            aText.resizeTextForBestFit = bestFit;
            aText.resizeTextMinSize = Mathf.RoundToInt(minSize) + ((useSavedConfig && useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0);
            aText.resizeTextMaxSize = Mathf.RoundToInt(maxSize) + ((useSavedConfig && useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0);
        }
        if (useSavedConfig && useSavedColor && useNightColor)
        {
            aText.color = SaveData.Inst.nightMode ? GlobalValues.BookData.nightFontColor : GlobalValues.BookData.dayFontColor;
        }
        else
        {
            aText.color = color;
        }
        aText.material = material;
        aText.raycastTarget = raycastTarget;

        // The Contains check keeps repeat calls, including those from Reapply, from adding
        // duplicates.
        if (_texts == null)
        {
            _texts = new List<Text>();
        }
        if (!_texts.Contains(aText))
        {
            _texts.Add(aText);
        }
    }

    public void Apply(TextMeshPro aText)
    {
        if (useSavedConfig && useSavedFont)
        {
            var tmpFontAsset = GlobalValues.GetTMPFontAsset(SaveData.Inst.font);
            if (tmpFontAsset != null)
            {
                aText.font = tmpFontAsset;
            }
            else
            {
                aText.font = tmpFont;
            }
        }
        else
        {
            aText.font = tmpFont;
        }
        if(applyFontSize)
        {
            // The target's max size is scaled on this preset's first Apply to it only, so Reapply
            // does not compound it. When applyBestFit is set, the assignment below overwrites it
            // anyway.
            if (_tmps == null || !_tmps.Contains(aText))
            {
                aText.fontSizeMax *= GlobalValues.Inst.MobileFontMultiplier;
            }
            // Kept as a float, unlike the Text overload: 12 × 1.5 + 2 gives 20 with no rounding.
            aText.fontSize = fontSize * GlobalValues.Inst.MobileFontMultiplier + ((useSavedConfig && useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0);
        }
        Debug.Log(string.Empty);
        aText.lineSpacing = lineSpacing;
        aText.richText = richText;
        aText.alignment = tmpAlignment;
        // TextMeshPro has a single wrapping switch, so only the horizontal Text setting is reused:
        // Wrap turns it on and Overflow turns it off.
        aText.enableWordWrapping = horizontalOverflow == HorizontalWrapMode.Wrap;
        aText.overflowMode = tmpOverflowMode;

        if(applyBestFit)
        {
            aText.enableAutoSizing = bestFit;
            aText.fontSizeMin = minSize + ((useSavedConfig && useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0);
            aText.fontSizeMax = maxSize + ((useSavedConfig && useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0);
        }
        if (useSavedConfig && useSavedColor && useNightColor)
        {
            aText.color = SaveData.Inst.nightMode ? GlobalValues.BookData.nightFontColor : GlobalValues.BookData.dayFontColor;
        }
        else
        {
            aText.color = color;
        }
        aText.material = material;
        aText.raycastTarget = raycastTarget;
        // Style flags start from Normal on every call, so clearing a flag in the preset removes it
        // on the next Reapply.
        FontStyles tmpFontStyle = FontStyles.Normal;
        ApplyFontStyles(ref tmpFontStyle);
        aText.fontStyle = tmpFontStyle;


        // Registration happens after the size step above, so the first-call test there still sees
        // this target as new.
        if (_tmps == null)
        {
            _tmps = new List<TextMeshPro>();
        }
        if (!_tmps.Contains(aText))
        {
            _tmps.Add(aText);
        }
    }

    public void Apply(TextMeshProUGUI aText)
    {
        if (useSavedConfig && useSavedFont)
        {
            var tmpFontAsset = GlobalValues.GetTMPFontAsset(SaveData.Inst.font);
            if (tmpFontAsset != null)
            {
                aText.font = tmpFontAsset;
            }
            else
            {
                aText.font = tmpFont;
            }
        }
        else
        {
            aText.font = tmpFont;
        }
        if (applyFontSize)
        {
            // Same first-Apply test as the TextMeshPro overload, keyed on _tmpGuis, so repeated
            // calls do not multiply fontSizeMax again.
            if (_tmpGuis == null || !_tmpGuis.Contains(aText))
            {
                aText.fontSizeMax *= GlobalValues.Inst.MobileFontMultiplier;
            }
            aText.fontSize = fontSize * GlobalValues.Inst.MobileFontMultiplier + ((useSavedConfig && useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0);
        }
        aText.lineSpacing = lineSpacing;
        aText.richText = richText;
        aText.alignment = tmpAlignment;
        aText.enableWordWrapping = horizontalOverflow == HorizontalWrapMode.Wrap;
        aText.overflowMode = tmpOverflowMode;
        if (applyBestFit)
        {
            aText.enableAutoSizing = bestFit;
            aText.fontSizeMin = minSize + ((useSavedConfig && useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0);
            aText.fontSizeMax = maxSize + ((useSavedConfig && useSavedFontSize) ? SaveData.Inst.fontSizeMod : 0);
        }
        if (useSavedConfig && useSavedColor && useNightColor)
        {
            aText.color = SaveData.Inst.nightMode ? GlobalValues.BookData.nightFontColor : GlobalValues.BookData.dayFontColor;
        }
        else
        {
            aText.color = color;
        }
        aText.material = material;
        aText.raycastTarget = raycastTarget;

        FontStyles tmpFontStyle = FontStyles.Normal;
        ApplyFontStyles(ref tmpFontStyle);
        aText.fontStyle = tmpFontStyle;

        if (_tmpGuis == null)
        {
            _tmpGuis = new List<TextMeshProUGUI>();
        }
        if(!_tmpGuis.Contains(aText))
        {
            _tmpGuis.Add(aText);
        }
    }

    /// <summary>
    /// Combines the preset's flags into a TextMeshPro style mask. Case options here affect
    /// rendering only and leave the text string untouched. smallCaps is also switched on by the
    /// saved setting when useSavedConfig is set.
    /// </summary>
    void ApplyFontStyles(ref FontStyles aStyle)
    {
        if (bold)
        {
            aStyle |= FontStyles.Bold;
        }
        if (italic)
        {
            aStyle |= FontStyles.Italic;
        }
        if (smallCaps || (useSavedConfig && SaveData.Inst.smallCaps))
        {
            aStyle |= FontStyles.SmallCaps;
        }
        if (upperCase)
        {
            aStyle |= FontStyles.UpperCase;
        }
        if (lowerCase)
        {
            aStyle |= FontStyles.LowerCase;
        }
        if (underline)
        {
            aStyle |= FontStyles.Underline;
        }
    }

    /// <summary>
    /// Walks each list backwards so that RemoveAt does not shift items not yet visited. Entries
    /// whose component was destroyed compare equal to null under Unity's equality and are removed.
    /// </summary>
    void Clean()
    {
        if (_texts != null)
        {
            for(int i = _texts.Count - 1; i >= 0; --i)
            {
                if(_texts[i] == null)
                {
                    _texts.RemoveAt(i);
                }
            }
        }
        if(_tmps != null)
        {
            for(int i = _tmps.Count - 1; i >= 0; --i)
            {
                if(_tmps[i] == null)
                {
                    _tmps.RemoveAt(i);
                }
            }
        }
        if(_tmpGuis != null)
        {
            for(int i = _tmpGuis.Count - 1; i >= 0; --i)
            {
                if(_tmpGuis[i] == null)
                {
                    _tmpGuis.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Each Apply re-reads SaveData and GlobalValues, so this brings every registered component in
    /// line with the current settings. Clean runs first so destroyed components are not passed to
    /// Apply. Apply skips entries already listed, so these loops do not grow the lists.
    /// </summary>
    public void Reapply()
    {
        Clean();
        if (_texts != null)
        {
            for (int i = 0; i < _texts.Count; ++i)
            {
                Apply(_texts[i]);
            }
        }
        if (_tmps != null)
        {
            for (int i = 0; i < _tmps.Count; ++i)
            {
                Apply(_tmps[i]);
            }
        }
        if (_tmpGuis != null)
        {
            for (int i = 0; i < _tmpGuis.Count; ++i)
            {
                Apply(_tmpGuis[i]);
            }
        }
    }
}

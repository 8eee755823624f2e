/*
 * Turns page HTML into UI elements. ReadText parses the text with HtmlAgilityPack and walks only
 * the top-level nodes. Each node's tag name goes through GetPrefab, and the matching prefab is
 * instantiated under the root; unmatched nodes are skipped. Paragraph and title tags get a fresh
 * node whose single text child holds their inner markup with links rewritten, while other tags get
 * their own node. Created elements are kept so DoneLoading can report when all are ready.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using UnityEngine;

/// <summary>
/// Builds a basic page from its HTML: one element per tag.
/// </summary>
public class XMLInterpreter : MonoBehaviour
{
    /// <summary>
    /// Group 1 is a double-quoted href value and group 2 the link text; the lazy match ends each
    /// link at its first closing tag, and Singleline lets the text span lines.
    /// </summary>
    static readonly Regex LINK = new Regex("<a\\s[^>]*?href\\s*=\\s*\"([^\"]*)\"[^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

    [SerializeField] private TextElement _textPrefab;
    [SerializeField] private TextElement _titlePrefab;
    [SerializeField] private ImageElement _imagePrefab;
    [SerializeField] private CTouchElement _touchPrefab;
    [SerializeField] private CTabbedSpriteElement _tabsPrefab;
    [SerializeField] private CSequenceElement _sequencePrefab;
    /// <summary>
    /// Uses the same element type as sequences, with its own prefab.
    /// </summary>
    [SerializeField] private CSequenceElement _animationPrefab;
    [SerializeField] private SparkElement _sparkPrefab;
    [SerializeField] private CWordCompleteElement _wordPrefab;
    [SerializeField] private TextUrlButton _urlPrefab;

    /// <summary>
    /// Each ReadText call appends to this list.
    /// </summary>
    private readonly List<TextElement> _elements = new List<TextElement>();

    // Elements destroyed for being empty count as done.
    public bool DoneLoading { get { return _elements.TrueForAll(e => e == null || e.DoneLoading); } }

    public void ReadText(string aText, RectTransform aRoot, BasicContent aPage)
    {
        HtmlDocument tDoc = new HtmlDocument();
        // Null text is read as an empty document.
        tDoc.LoadHtml(aText ?? string.Empty);

        // Only direct children are read, so tags nested inside an unmatched tag produce nothing.
        foreach (HtmlNode tNode in tDoc.DocumentNode.ChildNodes)
        {
            TextElement tPrefab = GetPrefab(tNode.Name);
            if (tPrefab == null)
            {
                continue;
            }

            HtmlNode tData = tNode;
            // Text tags show their inner markup, so their links become TMP links first.
            if (tPrefab == _textPrefab || tPrefab == _titlePrefab)
            {
                // The rewritten inner markup goes in as plain text, so SetText gets it as the
                // node's text.
                tData = tDoc.CreateElement(tNode.Name);
                tData.AppendChild(tDoc.CreateTextNode(ReplaceLinks(tNode.InnerHtml)));
            }

            TextElement tElement = Instantiate(tPrefab, aRoot, false);
            tElement.SetContainer(aPage);
            tElement.SetText(tData, this);
            _elements.Add(tElement);
        }
    }

    TextElement GetPrefab(string aTag)
    {
        switch (aTag)
        {
            case "p": return _textPrefab;
            case "h2": return _titlePrefab;
            case "img": return _imagePrefab;
            case "touch": return _touchPrefab;
            case "tabs": return _tabsPrefab;
            case "sequence": return _sequencePrefab;
            case "animation": return _animationPrefab;
            case "spark": return _sparkPrefab;
            case "wordcomplete": return _wordPrefab;
            case "urlbutton": return _urlPrefab;
            default: return null;
        }
    }

    // Each <a href="X">text</a> becomes an underlined TMP link with id X: a "pag:N" page or a URL.
    public static string ReplaceLinks(string aText)
    {
        // For example, <a href="pag:3">next</a> becomes <link="pag:3"><u>next</u></link>; null
        // passes through as null.
        return aText == null ? null : LINK.Replace(aText, "<link=\"$1\"><u>$2</u></link>");
    }
}

using UnityEngine;

/// <summary>
/// Builds a basic page from its HTML: one element per tag.
/// </summary>
public class XMLInterpreter : MonoBehaviour
{
    // Body: issue "Book reader: the book scene, XMLInterpreter and the page elements".
    public bool DoneLoading { get; private set; }

    public void ReadText(string aText, RectTransform aRoot, BasicContent aPage) { }

    public static string ReplaceLinks(string aText) { return aText; }
}

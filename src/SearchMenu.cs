/*
 * Searches the text of the locally stored courses for the words typed in the input field and lists
 * the matching units with snippets for each page. OnEditFinished turns on the loading indicator
 * and calls SearchCourses. SearchCourses drops short words, simplifies spelling, saves the query
 * in GlobalValues.lastSearch and, after startTime seconds, runs DoSearch as a coroutine. DoSearch
 * collects result objects in _tempButtons, and InstantiateFoundUnitButtons then clones the prefab
 * for each one into _buttons and ties its visibility check to scrolling. ClearButtonList empties
 * both lists before each run, and Start replays the last search when the user returns from a
 * result.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using TMPro;
using HtmlAgilityPack;
using System.Collections;
using Api.Utils;

public class SearchMenu : MonoBehaviour
{
    [SerializeField]
    [Header("Textos")]
    private TextMeshProUGUI textNotification;
    [TextArea]
    [SerializeField]
    private string errorText = "ERROR: la búsqueda debe tener al menos [X] caracteres.";
    [TextArea]
    [SerializeField]
    private string resultadosText = "Se encontraron [X] resultados.";
    [TextArea]
    [SerializeField]
    private string nadaText = "No se encontró ningún resultado.";
    [SerializeField]
    private ScrollRect _scroll;
    [SerializeField]
    private TMP_InputField textInput;
    [SerializeField]
    private UnitSearchButton _unitButtonPrefab;
    /// <summary>
    /// Query words shorter than this are dropped. The rest of the query, with spaces removed and
    /// spelling simplified, must still reach this length or an error is shown.
    /// </summary>
    [SerializeField]
    [Header("Búsqueda")]
    private int _minWordSize = 3;
    /// <summary>
    /// Number of words a body snippet spans around its last matching word, with about half taken
    /// before that word.
    /// </summary>
    [SerializeField]
    private int _wordsInSnippet = 10;
    /// <summary>
    /// Replaces _wordsInSnippet as the span when SnipText builds the tag line.
    /// </summary>
    [SerializeField]
    private int _maxTagsShown = 4;
    /// <summary>
    /// When false, SimplifyForOrthography returns text unchanged, so accents, v/b and punctuation
    /// must match exactly.
    /// </summary>
    [SerializeField]
    private bool _helpOrthography = true;
    [SerializeField]
    private float startTime = 1f;
    [SerializeField]
    private Transform _unitsRoot;
    [SerializeField]
    private GameObject loadingGameObject;

    /// <summary>
    /// _tempButtons holds the result data gathered by DoSearch, and _buttons holds the prefab
    /// clones actually shown in the list.
    /// </summary>
    List<UnitSearchButton> _tempButtons;
    List<UnitSearchButton> _buttons;

    private void Start()
    {        
        loadingGameObject.SetActive(false);

        // MainMenu.LoadBookFromSearch sets afterSearchButtons. lastSearch holds the query after
        // short words are dropped but before spelling is simplified.
        if (GlobalValues.afterSearchButtons)
        {
            textInput.text = GlobalValues.lastSearch;
            SearchCourses();
        }
    }

    public void SearchCourses()
    {
        ClearButtonList();
        string searchString = textInput.text.ToLower();

        // With _minWordSize 3, "el volcán" becomes "volcán". A query made only of short words
        // becomes an empty string.
        searchString = RemoveSmallWords(searchString, _minWordSize);

        // The check ignores spaces and punctuation. "¿¿¿" passes RemoveSmallWords but simplifies
        // to an empty string, so it is rejected.
        if (SimplifyForOrthography(CStrings.RemoveWhitespaces(searchString)).Length < _minWordSize)
        {
            string tErrorString = errorText.Replace("[X]", _minWordSize.ToString());
            textNotification.text = tErrorString;
            // Hides the loading indicator that OnEditFinished turned on.
            loadingGameObject.SetActive(false);
            return;
        }

        // Stored before simplification so that Start can put the user's own wording back in the
        // field.
        GlobalValues.lastSearch = searchString;

        searchString = SimplifyForOrthography(searchString);

        print("Searching for '" + searchString + "'...");

        // DoSearch walks the array read here, once the startTime delay has passed.
        CCourse[] tCourses = CCourseRetriever.GetLocalCourses();

        GlobalValues.ExecuteAfterTime(() => StartCoroutine(DoSearch(tCourses, searchString)), startTime);
    }

    /// <summary>
    /// The search runs entirely in one frame. The yield only happens at the end. Results of a search
    /// submitted earlier within startTime are cleared first, so each search shows only its own.
    /// </summary>
    IEnumerator DoSearch(CCourse[] tCourses, string searchString)
    {
        ClearButtonList();
        // The query has gone through the same lowering and simplification as the page text, so
        // both use the same letter forms.
        string[] searchStrings = searchString.Split(' ');

        foreach (CCourse tCourse in tCourses)
        {
            for (int i = 0; i < tCourse.units.Length; i++)
            {
                List<int> tPageNums = new List<int>();
                List<string> tPageTitles = new List<string>();
                List<string> tPageSnips = new List<string>();
                List<string> tPageTags = new List<string>();

                for (int pageNum = 0; pageNum < tCourse.units[i].PageCount; pageNum++)
                {
                    CCourse.Page tPage = tCourse.units[i].pages[pageNum];

                    // The description is only lowered and simplified, while the body first has its
                    // markup stripped by TransformarTodasTags.
                    string tText = tPage.description.ToLower();
                    tText = SimplifyForOrthography(tText);

                    string tBodyText = tPage.text.ToLower();
                    tBodyText = TransformarTodasTags(tBodyText);
                    tBodyText = SimplifyForOrthography(tBodyText);

                    int count = 0;

                    // A page matches if any query word is in its description or if every query
                    // word is in its body. A description hit breaks the loop with count below
                    // searchStrings.Length, so the page is never added twice. Contains matches
                    // substrings, so "mar" also finds "amarillo".
                    for (int j = 0; j < searchStrings.Length; j++)
                    {
                        if (tText.Contains(searchStrings[j]))
                        {
                            tPageNums.Add(pageNum);
                            tPageTitles.Add(tPage.title);
                            tPageSnips.Add(SnipText(tPage.text, searchStrings, false));
                            tPageTags.Add(SnipText(tPage.description, searchStrings, true));
                            break;
                        }

                        if (tBodyText.Contains(searchStrings[j]))
                        {
                            count++;
                        }
                    }

                    if (count == searchStrings.Length)
                    {
                        tPageNums.Add(pageNum);
                        tPageTitles.Add(tPage.title);
                        tPageSnips.Add(SnipText(tPage.text, searchStrings, false));
                        tPageTags.Add(SnipText(tPage.description, searchStrings, true));
                    }
                }

                // Only units with at least one matching page get a result, and i is the unit's
                // index within its course.
                if (tPageTitles.Count > 0)
                {
                    CreateUnitButton(i, tCourse.units[i], tPageNums, tPageTitles, tPageSnips, tPageTags, tCourse);
                }
            }
        }

        loadingGameObject.SetActive(false);

        if (_tempButtons.Count > 0)
        {

            // The count adds up pages across all units. Units with 3 and 2 matching pages give "Se
            // encontraron 5 resultados."
            int tPageCount = 0;
            foreach (UnitSearchButton tButton in _tempButtons)
            {
                tPageCount += tButton.PageResultCount();
            }

            string tResultadosString = resultadosText.Replace("[X]", tPageCount.ToString());
            textNotification.text = tResultadosString;
            InstantiateFoundUnitButtons();
        }
        else
        {
            textNotification.text = nadaText;
        }

        yield return null;
    }

    /// <summary>
    /// Builds a short excerpt around the last word that contains any keyword and wraps every
    /// matching word in &lt;b&gt; tags. Body snippets get "... " in front when a match exists and
    /// "..." at the end when words remain after the window. Tag lines use _maxTagsShown as their
    /// span and get no ellipses.
    /// </summary>
    private string SnipText(string text, string[] keywords, bool isTag)
    {
        int index = 0;
        int halfSnipLength;
        string snip = TransformarTodasTags(text);

        halfSnipLength = _wordsInSnippet;

        // Line breaks become spaces and each period gets a following space, so sentences split
        // into separate words. A single pass then turns each pair of spaces into one.
        snip = snip.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ");
        snip = snip.Replace(".", ". ");

        snip = snip.Replace("  ", " ");
        string[] rawWords = snip.Split(' ');
        // Simplification only deletes or swaps characters inside words and never touches spaces,
        // so refinedWords[i] is the simplified form of rawWords[i].
        string[] refinedWords = SimplifyForOrthography(snip.ToLower()).Split(' ');
        snip = string.Empty;

        for (int i = 0; i < refinedWords.Length; i++)
        {
            for (int j = 0; j < keywords.Length; j++)
            {
                if (refinedWords[i].Contains(keywords[j]))
                {
                    // Later matches overwrite index, so the window centres on the last matching
                    // word.
                    index = i;

                    // When simplification made the word shorter, the closing tag goes after
                    // refinedWords[i].Length characters. Raw "agua," with refined "agua" becomes
                    // "<b>agua</b>,".
                    if (rawWords[i].Length == refinedWords[i].Length)
                    {
                        rawWords[i] = "<b>" + rawWords[i] + "</b>";
                    }
                    else
                    {
                        rawWords[i] = rawWords[i].Insert(refinedWords[i].Length, "</b>");
                        rawWords[i] = "<b>" + rawWords[i];
                    }

                    if (!isTag)
                    {
                        snip = "... ";
                    }

                    break;
                }
            }
        }

        // Word 0 is rechecked because index 0 cannot tell "matched at 0" apart from "no match";
        // a word 0 the loop above bolded already is left as it is.
        if (index == 0 && !rawWords[0].StartsWith("<b>"))
        {
            for (int i = 0; i < keywords.Length; i++)
            {
                if (refinedWords[0].Contains(keywords[i]))
                {
                    rawWords[0] = rawWords[0].Insert(refinedWords[0].Length, "</b>");
                    rawWords[0] = "<b>" + rawWords[0];
                }
            }
        }

        if (isTag)
            halfSnipLength = _maxTagsShown;

        // For example, with span 10, index 8 and 30 words, words 3 to 7 are added before the match
        // and words 8 to 12 after it.
        if (index - halfSnipLength / 2 >= 0)
        {
            for (int i = index - halfSnipLength / 2; i < index; i++)
            {
                snip += rawWords[i] + " ";
            }
        }
        else
        {
            for (int i = 0; i < index; i++)
            {
                snip += rawWords[i] + " ";
            }
        }

        if (index + halfSnipLength / 2 < rawWords.Length)
        {
            // Near the start, the window stretches rightward to make up the span. With span 10,
            // index 2 and a leading "... ", doneSoFar has 4 pieces (including the empty one after
            // the trailing space), so words 2 to 7 follow.
            if (index - halfSnipLength / 2 <= 0)
            {
                string[] doneSoFar = snip.Split(' ');
                int advanceUntil = index + halfSnipLength - doneSoFar.Length;
                if (advanceUntil < rawWords.Length)
                {
                    for (int i = index; i < advanceUntil; i++)
                    {
                        snip += rawWords[i] + " ";
                    }
                }
                else
                {
                    for (int i = index; i < rawWords.Length; i++)
                    {
                        snip += rawWords[i] + " ";
                    }
                }
            }
            else
            {
                for (int i = index; i < index + halfSnipLength / 2; i++)
                {
                    snip += rawWords[i] + " ";
                }
            }

            if (!isTag)
            {
                snip += "...";
            }
        }
        else
        {
            // When the window reaches the end of the text, every remaining word is added, the
            // trailing space is cut and no closing ellipsis is added.
            for (int i = index; i < rawWords.Length; i++)
            {
                snip += rawWords[i] + " ";
            }

            snip = snip.Remove(snip.LastIndexOf(' '));

            // Saca todas las tags antes de que solo quede una
            if (isTag)
            {
                int lastCommaIndex = snip.LastIndexOf(',');
                // string.Remove returns a new string and its result is discarded here, so every tag stays.
                if (lastCommaIndex > 0)
                    snip.Remove(lastCommaIndex);
            }
        }

        return snip;
    }

    /// <summary>
    /// Parses data as HTML and unwraps elements breadth-first. Each element that is not text and
    /// not in disallowedTags has its children moved in front of it and is then removed. Those
    /// children are queued, so nested elements are unwrapped too. With disallowedTags empty,
    /// "&lt;b&gt;agua&lt;/b&gt; fría" becomes "agua fría".
    /// </summary>
    internal static string RemoveUnwantedTags(string data)
    {
        if (string.IsNullOrEmpty(data)) return string.Empty;

        HtmlDocument document = new HtmlDocument();
        document.LoadHtml(data);

        string[] disallowedTags = new string[]
        {
        };

        Queue<HtmlNode> nodes = new Queue<HtmlNode>(document.DocumentNode.SelectNodes("./*|./text()"));
        while (nodes.Count > 0)
        {
            HtmlNode node = nodes.Dequeue();
            HtmlNode parentNode = node.ParentNode;

            if (!ListUtils.Contains(disallowedTags, node.Name) && node.Name != "#text")
            {
                HtmlNodeCollection childNodes = node.SelectNodes("./*|./text()");

                if (childNodes != null)
                {
                    foreach (HtmlNode child in childNodes)
                    {
                        nodes.Enqueue(child);
                        parentNode.InsertBefore(child, node);
                    }
                }

                parentNode.RemoveChild(node);

            }
        }

        return document.DocumentNode.InnerHtml;
    }

    /// <summary>
    /// Joins the words of at least minWordSize characters with single spaces. Empty pieces from
    /// repeated spaces are dropped, and the trailing space is cut only when something was kept.
    /// </summary>
    private string RemoveSmallWords(string text, int minWordSize)
    {
        string[] tempSearch = text.Split(' ');
        string res = string.Empty;
        for (int i = 0; i < tempSearch.Length; i++)
        {
            if (tempSearch[i].Length >= minWordSize)
            {
                res += tempSearch[i] + " ";
            }
        }

        int lastSpaceIndex = res.LastIndexOf(' ');

        if (lastSpaceIndex > 0)
        {
            res = res.Remove(lastSpaceIndex);
        }
        
        return res;
    }

    public void OnEditFinished()
    {
        textNotification.text = string.Empty;
        loadingGameObject.SetActive(true);
        SearchCourses();
    }

    /// <summary>
    /// Folds accented vowels, ü and ñ to plain letters and v to b, so "bolcan" matches "volcán".
    /// When specialCharacters is true, it also deletes common punctuation. It does not lowercase,
    /// so callers lower the text first.
    /// </summary>
    private string SimplifyForOrthography(string text, bool specialCharacters = true)
    {
        if (!_helpOrthography)
        {
            return text;
        }

        string tText = text;

        // Algunas reglas básicas:

        tText = tText.Replace('á', 'a');
        tText = tText.Replace('é', 'e');
        tText = tText.Replace('í', 'i');
        tText = tText.Replace('ó', 'o');
        tText = tText.Replace('ú', 'u');
        tText = tText.Replace('ü', 'u');
        tText = tText.Replace('ñ', 'n');
        tText = tText.Replace('v', 'b');

        if (specialCharacters) {

            tText = tText.Replace(",", string.Empty);
            tText = tText.Replace(".", string.Empty);
            tText = tText.Replace(";", string.Empty);
            // Double quotes become "?", which the next line removes.
            tText = tText.Replace('"', '?');
            tText = tText.Replace("?", string.Empty);
            tText = tText.Replace("¿", string.Empty);
            tText = tText.Replace("!", string.Empty);
            tText = tText.Replace("¡", string.Empty);
            tText = tText.Replace("'", string.Empty);
            tText = tText.Replace("(", string.Empty);
            tText = tText.Replace(")", string.Empty);
            tText = tText.Replace("-", string.Empty);
            tText = tText.Replace("*", string.Empty);

        }

        return tText;
    }

    /// <summary>
    /// Removes touch and wordcomplete elements together with their content, removes img tags and
    /// the p and h2 tags, then strips any remaining element markup through RemoveUnwantedTags.
    /// </summary>
    private string TransformarTodasTags(string text)
    {
        text = ReplaceTag(text, "touch");
        text = ReplaceTag(text, "img", true);
        text = text.Replace("<p>", string.Empty);
        text = text.Replace("</p>", string.Empty);
        text = text.Replace("<h2>", string.Empty);
        text = text.Replace("</h2>", string.Empty);
        text = ReplaceTag(text, "wordcomplete");

        text = RemoveUnwantedTags(text);

        return text;
    }

    /// <summary>
    /// Takes the text from the first "&lt;tag" to the first "&lt;/tag&gt;" (or to the first "&gt;"
    /// when noClosingTag is set), replaces every copy of that exact piece and recurses while
    /// "&lt;tag" remains. "a&lt;touch x&gt;b&lt;/touch&gt;c" becomes "ac". When the computed length
    /// is not positive, the text is returned unchanged.
    /// </summary>
    private string ReplaceTag(string text, string tag, bool noClosingTag = false, string replaceWith = "")
    {
        string tStartTag = "<" + tag;
        string tEndTag = "</" + tag + ">";

        if (!text.Contains(tStartTag))
        {
            return text;
        }

        if (noClosingTag)
        {
            tEndTag = ">";
        }

        int tStartIndex = text.IndexOf(tStartTag);
        int tEndIndex = text.IndexOf(tEndTag);

        int tTagbodyCount = tEndIndex - tStartIndex + tEndTag.Length;

        string tTagbody = string.Empty;

        if (tTagbodyCount > 0)
        {
            tTagbody = text.Substring(tStartIndex, tTagbodyCount);
        }       
        else
        {
            return text;
        }

        string tempText = text.Replace(tTagbody, replaceWith);

        if (tempText.Contains(tStartTag))
        {
            tempText = ReplaceTag(tempText, tag, noClosingTag, replaceWith);
        }

        return tempText;
    }

    /// <summary>
    /// Destroys the GameObjects in both lists and empties the lists, creating them on first use.
    /// The scroll listeners are removed first because each one calls a button that is about to be
    /// destroyed.
    /// </summary>
    void ClearButtonList()
    {
        RemoveScrollListeners();

        if (_tempButtons != null)
        {
            foreach (UnitSearchButton temp in _tempButtons)
            {
                if (temp != null && temp.gameObject != null)
                    Destroy(temp.gameObject);
            }

            _tempButtons.Clear();
        }
        else
            _tempButtons = new List<UnitSearchButton>();

        if (_buttons != null)
        {
            foreach (UnitSearchButton temp in _buttons)
            {
                if (temp != null && temp.gameObject != null)
                    Destroy(temp.gameObject);
            }

            _buttons.Clear();
        }
        else
            _buttons = new List<UnitSearchButton>();
    }

    /// <summary>
    /// Stores one unit's page results in a UnitSearchButton object whose data
    /// InstantiateFoundUnitButtons later copies into a prefab clone.
    /// </summary>
    void CreateUnitButton(int aUnitNumber, CCourse.Unit aUnit, List<int> aPageNumbers, List<string> aPageTitles, List<string> aPageSnips, List<string> aPageTags, CCourse aCourse)
    {
        UnitSearchButton tButton = new UnitSearchButton();
        tButton.SetData(aUnitNumber, aUnit, aPageTitles, aPageSnips, aPageTags, aPageNumbers, aCourse);
        _tempButtons.Add(tButton);
    }

    private void InstantiateFoundUnitButtons()
    {
        foreach (UnitSearchButton tempButton in _tempButtons)
        {
            UnitSearchButton tButton = Instantiate(_unitButtonPrefab, _unitsRoot, false);

            tButton.Mask = _scroll.viewport; //Set the mask so we can start deactivating them when not visible

            tButton.SetData(tempButton);
            tButton.Activate();

            _buttons.Add(tButton);

            // Each clone rechecks its own visibility on every scroll change, using the tButton
            // declared in this iteration.
            _scroll.onValueChanged.AddListener(aPos =>
            {
                tButton.CheckIfVisible();
            });
        }

        // Updates the layout of _unitsRoot immediately instead of waiting for Unity's normal
        // layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_unitsRoot as RectTransform);
    }


    private void RemoveScrollListeners()
    {
        _scroll.onValueChanged.RemoveAllListeners();
    }
}

/*
 * Shows a unit as a search result, with matching pages listed under the unit header. SetData
 * stores the unit, the course and four parallel page lists, taking them either from arguments or
 * by reference from another instance. Activate then fills the labels, creates one PageResultButton
 * per page number, resizes the entry to fit them and schedules a visibility check. CheckIfVisible
 * is overridden to release sprite textures when the entry leaves the mask area and to reassign the
 * serialized sprites when it returns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnitSearchButton : UnitButton
{
    [SerializeField] private RectTransform unitTransform;
    [SerializeField] private Transform resultsParent;
    [SerializeField] private PageResultButton pageResultPrefab;
    /// <summary>
    /// Paired by index with _sprites; restoring reads _sprites at every index of _images.
    /// </summary>
    [SerializeField] private Image[] _images;
    [SerializeField] private Sprite[] _sprites;

    private string _gradeText;

    private List<RectTransform> children;

    private List<string> _pageTitles;
    private List<string> _pageSnippets;
    private List<string> _pageTags;
    private List<int> _pageNumbers;

    protected override void Awake()
    {
        _transform = transform as RectTransform;
        _visible = false;
        _pageTitles = new List<string>();
        _pageSnippets = new List<string>();
        _pageTags = new List<string>();
        _pageNumbers = new List<int>();
        children = new List<RectTransform>();
    }

    /// <summary>
    /// Empty override: this entry opens no index when selected.
    /// </summary>
    public override void ShowIndex()
    {
    }

    public void SetData(int aNumber, CCourse.Unit aUnit,
                        List<string> pageTitles,
                        List<string> pageSnippets,
                        List<string> pageTags,
                        List<int> pageNumbers,
                        CCourse course)
    {
        _unit = aUnit;
        _course = course;
        _unitNum = aNumber;
        _gradeText = course.grade.title + " " + course.title;

        // Lists are stored by reference; Activate indexes all four together up to the count of
        // pageNumbers.
        _pageTitles = pageTitles;
        _pageSnippets = pageSnippets;
        _pageTags = pageTags;
        _pageNumbers = pageNumbers;
    }

    public void SetData(UnitSearchButton other)
    {
        _unit = other._unit;
        _course = other._course;
        _gradeText = other._gradeText;
        _unitNum = other._unitNum;
        // Shares the other instance's lists, so a later change to a list shows in both entries.
        _pageTitles = other._pageTitles;
        _pageSnippets = other._pageSnippets;
        _pageTags = other._pageTags;
        _pageNumbers = other._pageNumbers;
    }

    public void Activate()
    {
        _title.text = _unit.title;

        _unitNumber.text = GetUnitNumber(_unitNum) + ".";
        _grade.text = _gradeText;
        // Creates one result button per page number; calling Activate again adds another full set
        // of children.
        for (int i = 0; i < _pageNumbers.Count; i++)
        {
            PageResultButton pageR = Instantiate(pageResultPrefab, resultsParent);
            pageR.SetData(_pageNumbers[i], _pageTitles[i], _pageSnippets[i], _pageTags[i], _course, _unit);
            children.Add(pageR.gameObject.transform as RectTransform);
        }

        SetSize();

        GlobalValues.ExecuteNextFrame(CheckIfVisible);
    }

    private void SetSize()
    {
        RectTransform r = gameObject.transform as RectTransform;

        // Height is the header height plus each result's height, so a 120 header with three 80
        // results gives 360; width is kept.
        float childrenSize = 0f;
        foreach(RectTransform rect in children)
        {
            childrenSize += rect.sizeDelta.y;
        }

        float newSize = unitTransform.sizeDelta.y + childrenSize;
        r.sizeDelta = new Vector2(r.sizeDelta.x, newSize);
    }

    public int PageResultCount()
    {
        // Counts titles, which matches the number of buttons created only when all four lists are
        // the same length.
        return _pageTitles.Count;
    }

    public override void CheckIfVisible()
    {
        // Leaving view unloads the textures of applied sprites to free memory; entering view
        // restores them from _sprites, whose textures are read from disk again when used.
        if (_visible)
        {
            if (!RectOverlaps())
            {
                foreach (Image img in _images)
                {
                    if (_spriteApplied && img != null && img.sprite != null)
                    {

                        // Textures are unloaded only after a sprite has been applied, and the
                        // sprite is cleared so the Image is empty while out of view.
                        Resources.UnloadAsset(img.sprite.texture);
                        img.sprite = null;
                    }
                }
                _visible = false;
                _content.SetActive(false);
            }
        }
        else if (RectOverlaps())
        {
            foreach (Image img in _images)
            {
                if (_course != null && img != null)
                {
                    // Each _images slot receives the _sprites entry at the same index; this
                    // happens only when _course is set and at least one image is non-null.
                    for (int i = 0; i < _images.Length; ++i)
                    {
                        _images[i].sprite = _sprites[i];
                    }
                }
            }
            _visible = true;
            // Set even if no sprite was reassigned, which lets the next exit from view unload
            // textures.
            _spriteApplied = true;
            _content.SetActive(true);
        }
    }
}

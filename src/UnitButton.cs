/*
 * Displays one course unit as a list entry whose content is active only while its screen rectangle
 * vertically overlaps a mask rectangle. SetUnit or SetCourse fills the labels and then runs
 * CheckIfVisible, either immediately or on the next frame. CheckIfVisible compares the entry's
 * vertical screen span against maskRect, which is the mask converted to top-left screen
 * coordinates. The Mask setter caches that rectangle, and a screen-size callback reassigns the
 * same mask to recompute it. SetImage picks the sprite from the unit's image names, a fixed course
 * image, or a coroutine search, and ApplySprite then sets doneLoading.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System;

public class UnitButton : MonoBehaviour
{
    [SerializeField] protected TextMeshProUGUI _unitNumber;
    [SerializeField] protected TextMeshProUGUI _grade;
    [SerializeField] protected TextMeshProUGUI _title;
    [SerializeField] private Image _image;
    [SerializeField] private Button _button;
    [SerializeField] protected GameObject _content;
    [SerializeField] private GameObject shade;
    /// <summary>
    /// Becomes true once SetImage hides the entry or finds nothing to load, or once ApplySprite has
    /// run.
    /// </summary>
    public bool doneLoading;

    protected int _unitNum;
    protected CCourse.Unit _unit;
    protected CCourse _course;
    protected RectTransform _transform;
    protected RectTransform _mask;
    /// <summary>
    /// Mask rectangle in screen pixels with y measured down from the top; RectOverlaps reads only
    /// its y and height.
    /// </summary>
    protected Rect maskRect;
    protected bool _spriteApplied;
    protected bool _visible;
    [SerializeField] private Mask maskComponent;

    public RectTransform Mask
    {
        set
        {
            _mask = value;
            // Recomputed on every assignment, so assigning the same transform again refreshes the
            // cached rectangle.
            maskRect = RectTransformToScreenSpace(value);
        }
    }

    protected virtual void Awake()
    {
        _transform = transform as RectTransform;
        _visible = false;
        // Content starts hidden and is turned on only when CheckIfVisible finds an overlap.
        _content.SetActive(false);
    }

    private void Start()
    {
        MobileEvents.AddOnScreenSizeChange(OnScreenSizeChange);
    }

    private void OnDestroy()
    {
        MobileEvents.RemoveOnScreenSizeChange(OnScreenSizeChange);
    }


    private void OnScreenSizeChange()
    {
        if (_mask != null)
        {
            // Screen positions change with screen size, so the setter recomputes maskRect from the
            // stored transform.
            Mask = _mask;
        }
    }

    public void SetUnit(int aNumber, CCourse.Unit aUnit, CCourse aCourse)
    {
        _unit = aUnit;
        _course = aCourse;
        _title.text = aUnit.title;
        _unitNum = aNumber;
        _unitNumber.text = GetUnitNumber(_unitNum);
        // With no course, the grade label is left blank.
        _grade.text = aCourse != null ? aCourse.title + " -" : string.Empty;

        // The overlap check runs one frame later through GlobalValues rather than inside this
        // call.
        GlobalValues.ExecuteNextFrame(CheckIfVisible);
    }

    public virtual void ShowIndex()
    {
        Index.Inst.ShowIndex(_unitNum, _unit, _course);
    }

    public virtual void CheckIfVisible()
    {
        // Only transitions toggle _content, so repeated calls with an unchanged overlap result do
        // nothing.
        if (_visible)
        {
            if (!RectOverlaps())
            {
                _visible = false;
                _content.SetActive(false);
            }
        }
        else
        {
            if (RectOverlaps())
            {
                _visible = true;
                _content.SetActive(true);
            }
        }

    }

    private void ApplySprite(Sprite aSprite)
    {
        if (_image != null)
        {
            _image.sprite = aSprite;
            // Without an Image, _spriteApplied stays false, but doneLoading is still set.
            _spriteApplied = true;
        }
        doneLoading = true;
    }

    public static Rect RectTransformToScreenSpace(RectTransform aTransform)
    {
        // Example: position (100, 700), screen height 1000, scaled size 200x100 and pivot (0.5,
        // 0.5) give x = 100-100 = 0 and y = 300-50 = 250, which is the top-left corner.
        Vector2 size = Vector2.Scale(aTransform.rect.size, aTransform.lossyScale);
        Rect rect = new Rect(aTransform.position.x, Screen.height - aTransform.position.y, size.x, size.y);

        rect.x -= (aTransform.pivot.x * size.x);
        rect.y -= ((1.0f - aTransform.pivot.y) * size.y);
        return rect;
    }

    protected virtual bool RectOverlaps()
    { 
        // Any exception thrown during the test is swallowed, and the entry is reported as not
        // overlapping.
        try
        {
            Vector2 size = Vector2.Scale(_transform.rect.size, transform.lossyScale);
            // Uses the same top-edge conversion as RectTransformToScreenSpace, then tests only the
            // vertical intervals; horizontal position is ignored.
            float y = Screen.height - _transform.position.y - ((1.0f - _transform.pivot.y) * size.y);
            return y + size.y > maskRect.y && y < maskRect.y + maskRect.height;
        }
        catch (Exception)
        {
        }

        return false;
    }

    public void SetCourse(CCourse aCourse)
    {
        _title.text = aCourse.grade.title + " - " + aCourse.title;
        _course = aCourse;
        // Uses the first unit, so an empty units collection throws here.
        _unit = _course.units[0];
        CheckIfVisible();
    }

    public static string GetUnitNumber(int columnNumber)
    {
        // Converts a zero-based index to spreadsheet-style letters: 0 gives A, 25 gives Z, 26
        // gives AA. For 27, dividend 28 gives modulo 1, so 'B' with dividend 1; then modulo 0
        // prefixes 'A', giving AB. Negative input returns an empty string.
        int dividend = columnNumber + 1;
        string columnName = string.Empty;

        while (dividend > 0)
        {
            int modulo = (dividend - 1) % 26;
            columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
            dividend = (dividend - modulo) / 26;
        }

        return columnName;
    }

    public void SetImage(bool hide= false)
    {
        if (hide)
        {
            // Hiding marks loading as complete at once and deactivates the whole entry.
            doneLoading = true;
            gameObject.SetActive(false);
            return;
        }
        if(_course != null && _image != null)
        {

            // Order of preference: known section image names, then grade titles starting with '1'
            // or '2', then a coroutine search.
            if(_unit.ImagesLoaded && _unit.section_image_names.Length > 0)
            {
                GlobalValues.GetImage(_unit.section_image_names[0], ApplySprite);
            }
            else if (_course.grade.title[0] == '1' || _course.grade.title[0] == '2')
            {
                if(_course.grade.title[0] == '1')
                    ApplySprite(Index.Inst.CCNNCourseImage(1));
                else
                    ApplySprite(Index.Inst.CCNNCourseImage(2));

                // These entries show the fixed image alone: title, shade and mask are switched
                // off, and the sprite keeps its aspect ratio.
                _title.gameObject.SetActive(false);
                shade.SetActive(false);
                Image maskImage = maskComponent.GetComponent<Image>();
                maskImage.enabled = false;
                maskComponent.enabled = false;
                _image.preserveAspect = true;

            }
            else
            {
                StartCoroutine(_unit.FindFirstImage(
                    (string aImg) =>
                    {
                        GlobalValues.GetImage(aImg, ApplySprite);
                        // Marks the unit so that a later SetImage call takes the first branch
                        // instead of searching again.
                        _unit.ImagesLoaded = true;
                    }));
            }
            // Content is activated here regardless of _visible.
            _content.SetActive(true);
        }
        else
            doneLoading = true;
    }
}

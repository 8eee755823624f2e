/*
 * The base for book pages. Load must run before OnShow and OnLeave, since it sets the page data,
 * the saved page record and the title. OnShow registers the page with the drop menu, rebuilds the
 * book menu from the page's extra contents, marks the page as seen and resets a visit timer. That
 * timer grows in ApiUpdate. OnLeave uploads the time for this visit, adds it to the stored total
 * and saves. Subclasses override the empty hooks for screen size changes, interactions and layout.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Api.Utils;

public class TemplateBase : MonoBehaviour
{
    const string NO_TITLE = "noTitle";
    protected const string ROTATE = "rotate";
    const string SHOW_ROTATE = "showRotation";
    protected const string TEXT = "texto";
    protected const string IMAGE = "imagenHorizontal";
    const string CURIOSITY = "curiosity";
    const string DIALOGUE = "dialogue";
    private const string CHARS = "characters";
    private const string TEXTS = "texts";
    private const string COLORS = "colors";
    private const string DEEPEN = "deepen";
    private const string HELP = "help";
    private const string TEACHER_GUIDE = "teacherGuide";
    private const string PUNCTUATION = "punctuation";

    protected const int BUTTON_HEIGHT = 200;

    public const string PROGRESSION = "progression";

    [SerializeField]
    protected Text title;

    [SerializeField]
    protected TMPro.TextMeshProUGUI _tmpTitle;

    public string pageTitle;

    public CCourse.Page Data { get { return _data; } }

    protected SaveData.PageData _pageData;
    protected CCourse.Page _data;
    public int Page { get; private set; }
    public int Progression { get; private set; }
    /// <summary>
    /// Load sets this to false, and each subclass sets it to true when its own loading finishes.
    /// </summary>
    public virtual bool DoneLoading { get; protected set; }

    /// <summary>
    /// This compares against the book's current page instance, so it holds for only one page at a
    /// time.
    /// </summary>
    public bool IsCurrentPage { get { return CBook.Inst.GetCurrentPage() == this; } }

    public virtual bool rebuiltLayoutAlready { get; protected set; }

    protected bool _buttonsActive;

    [SerializeField]
    protected bool _rotate;

    [SerializeField]
    protected bool _showRotationPrompt;

    [SerializeField]
    private bool _touch;

    [SerializeField]
    private Canvas _canvas;

    private float _timeSpent;

    private List<RectTransform> _activateObjects;

    [SerializeField]
    float _activateTime = 0.3f;

    [SerializeField]
    float _delayTime = 0.4f;

	/// <summary>
	/// Overriding subclasses must call the base method, or the size-change listener and the list
	/// will be missing.
	/// </summary>
	protected virtual void Awake()
	{
        MobileEvents.AddOnScreenSizeChange(OnScreenSizeChange);

        _activateObjects = new List<RectTransform>();
    }

	protected virtual void OnDestroy()
    {
        MobileEvents.RemoveOnScreenSizeChange(OnScreenSizeChange);
    }

    public virtual void Load(int aPage, CCourse.Page aData, int aProgression)
    {
        DoneLoading = false;

        // The record is looked up by current unit id and page id. The same object is changed in
        // OnShow and OnLeave and then written back by Save.
        _pageData = SaveData.Inst.GetData(GlobalValues.currentUnit.id, aData.id);

        _data = aData;

        pageTitle = aData.title;
        // A legacy Text title takes priority. The TMP title is used only when no Text is assigned.
        if (title != null)
        {
            title.text = pageTitle;
            GlobalValues.BookData.titleFont.Apply(title);
        }
        else if(_tmpTitle != null)
        {
            _tmpTitle.text = pageTitle;
            GlobalValues.BookData.titleFont.Apply(_tmpTitle);
            // The TMP title is hidden for this frame and shown again next frame, with
            // ForceMeshUpdate rebuilding its mesh after the text and font were applied.
            _tmpTitle.gameObject.SetActive(false);
            GlobalValues.ExecuteNextFrame(() =>
            {
                _tmpTitle.gameObject.SetActive(true);
                _tmpTitle.ForceMeshUpdate();
            });
        }

        Page = aPage;
        _buttonsActive = false;

        Progression = aProgression;
    }

    public virtual void ApiUpdate()
    {
        _timeSpent += Time.deltaTime;
    }

    public virtual void OnShow()
    {
        DropMenu.Inst.SetPage(this);

        CBookMenu.Inst.Clear();


        // Only types that ActivityButtons allows are considered. A callback is attached only when
        // a button exists and the type is one of CCourse.POPUPS. Each lambda captures its own
        // `tExtra`, because the foreach variable is scoped per iteration.
        foreach (CCourse.ExtraContent tExtra in _data.extraContents)
        {
            if (ActivityButtons.Inst.CanUseButton(tExtra.type))
            {
                CBookMenuButton tButton = CBookMenu.Inst.GetButton(tExtra.type);
                if (tButton != null && ListUtils.Contains(CCourse.POPUPS, tExtra.type))
                {
                    tButton.SetCallback(delegate { ActivityButtons.Inst.ShowHelp(tExtra); });
                }
            }
        }

        // Sorting happens once, after every button has been configured.
        CBookMenu.Inst.SortContent();

        if (!_pageData.seenOnce)
        {
            _pageData.seenOnce = true;
        }

        // Calling this here lets subclasses lay out for the current screen every time the page is
        // shown.
        OnScreenSizeChange();

        // The timer restarts here so that it measures only this visit.
        _timeSpent = 0;
    }

    public virtual void OnLeave()
    {
        // The upload gets a clone holding only this visit's time, while the local record keeps the
        // running total. Example: a stored 30 s and a 12 s visit upload 12 s and save 42 s.
        SaveData.PageData p = _pageData.Clone();
        p.timeSpent = _timeSpent;
        SaveData.UploadPageData(GlobalValues.currentUnit.id, _data.id, p);

        _pageData.timeSpent += _timeSpent;

        Save();
    }

    public virtual void OnScreenSizeChange()
    {
    }

    public virtual void StopInteractions()
    {

    }

    public virtual void ResumeInteractions()
    {

    }

    protected void Save()
    {
        // The page record goes into the save data first, then everything is persisted.
        SaveData.Inst.SetData(GlobalValues.currentUnit.id, _data.id, _pageData);
        GlobalValues.Save();
    }

    public void ActivateOnShow(RectTransform aObj)
    {
    }

    /// <summary>
    /// After `_delayTime`, the registered objects are activated. Their heights are read a frame
    /// later and collapsed to zero height and zero y scale. Height and y scale then grow linearly
    /// over `_activateTime`. Example: a height of 100 at 0.15 s of 0.3 s is 50 with a y scale of
    /// 0.5.
    /// </summary>
    IEnumerator ActivateRoutine()
    {
        yield return new WaitForSeconds(_delayTime);

        float time = 0;
        float[] tHeights = new float[_activateObjects.Count];

        for (int i = 0; i < _activateObjects.Count; i++)
        {
            _activateObjects[i].gameObject.SetActive(true);
        }

        yield return null;

        for (int i = 0; i < _activateObjects.Count; i++)
        {
            RectTransform tTrans = _activateObjects[i];
            tHeights[i] = tTrans.sizeDelta.y;

            tTrans.sizeDelta = Vector2.right * tTrans.sizeDelta.x;
            tTrans.localScale = Vector3.right + Vector3.forward;
        }

        yield return null;
    
        while (time < _activateTime)
        {
            for (int i = 0; i < _activateObjects.Count; i++)
            {
                RectTransform tTrans = _activateObjects[i];

                tTrans.sizeDelta = Vector2.right * tTrans.sizeDelta.x + Vector2.up * Mathf.Lerp(0, tHeights[i], time / _activateTime);
                tTrans.localScale = Vector3.right + Vector3.forward + Vector3.up * time / _activateTime;
            }

            time += Time.deltaTime;
        
            yield return null;
        }

        // The loop stops before time reaches the end exactly, so final full heights and a unit
        // scale are set here.
        for (int i = 0; i < _activateObjects.Count; i++)
        {
            RectTransform tTrans = _activateObjects[i];
            tTrans.sizeDelta = Vector2.right * tTrans.sizeDelta.x + Vector2.up * tHeights[i];
            tTrans.localScale = Vector3.one;
        }
    }

    public void HideBottomShadow()
    {
        // Only the current page touches the book's shared shadow, so pages that are not on screen
        // leave it alone.
        if (IsCurrentPage)
        {
            CBook.Inst.HideBottomShadow();
        }
    }

    public void ShowBottomShadow()
    {
        if (IsCurrentPage)
        {
            CBook.Inst.ShowBottomShadow();
        }
    }

    public virtual void RebuildLayout()
    {

    }

    public Canvas Canvas()
    {
        return _canvas;
    }

    public int GetPageID()
    {
        return _data.id;
    }
}

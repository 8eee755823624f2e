/*
 * Drives the paginated book screen for the current course unit. ApiStart picks or loads a unit and
 * starts the Load coroutine. Load builds empty pages, waits for the paginator to be ready,
 * optionally jumps to a stored section or page, and then fills in content. OnChangePage keeps
 * content only for the current page and its two neighbours, tracked in _loadedPages, and moves
 * OnLeave/OnShow between page templates. Update forwards ApiUpdate to the current page unless page
 * updates are stopped. A search-arrival mode locks pagination through StopAll, and StayFromSearch
 * undoes that lock.
 */
using UnityEngine;
using RhoTools.Audio;
using DoozyUI;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections;
using NebulaSharedResouces.Models;
using NebulaSharedResouces.Resources;
using NebulaSharedResouces.Helpers;

[AddComponentMenu("CBook")]
public class CBook : MonoBehaviour
{
    private const string TYPE = "templateType";
    private const string CONTENT = "pageObject";
    private const string PREF_NAME = "name";
    private const string PAGES = "Pages";
    public const string TITLE = "title";
    private const string PREFAB_PAGE = "prefabPage";
    private const string TEACHER_PAGE = "teacherPage";
    private const string HIDE_INDEX = "hideIndex";
    private const string UNIT_TITLE = "name";
    private const string UNIT_DESC = "description";

    public string UnitTitle
    {
        get; private set;
    }

    public string UnitDescription
    {
        get; private set;
    }

    /// <summary>
    /// Set in Awake by the first instance; any later instance destroys its own GameObject instead.
    /// </summary>
    public static CBook Inst
    {
        get;
        private set;
    }

    [SerializeField]
    CPaginator _paginator;
    [SerializeField]
    UIElement _previous;
    [SerializeField]
    UIElement _next;
    [SerializeField]
    TemplatePrefabs _prefabs;
    [SerializeField]
    GameObject _bookUI;
    [SerializeField]
    Animator _shadowAnimator;
    [SerializeField]
    CPageScrollController _pageScroll;
    [SerializeField]
    string _onTriggerString = "on";
    [SerializeField]
    UIElement _loadingMsg;
    [SerializeField]
    TextMeshProUGUI _loadingMsgText;
    [SerializeField]
    [TextArea]
    string _creatingPDFMsg = "Creando archivo pdf de la unidad.\nPor favor espere.";
    [SerializeField]
    TextMeshProUGUI _pageTitleText;
    [SerializeField]
    TextMeshProUGUI _pageNumText;
    [SerializeField]
    UIElement _closeMenu;
    [SerializeField]
    UIElement _lastPageHomeButton;
    [SerializeField]
    UIElement _afterSearchPanel;
    [SerializeField]
    GameObject[] standaloneEnableObjects;
    [SerializeField]
    GameObject[] torbevanEnableObjects;
    [SerializeField]
    RectTransform[] standaloneArrows;

    [SerializeField]
    [Header("Teclas en PC")]
    private KeyCode[] _quitKey;

    TemplateBase _currentPage;
    TemplateBase _nextPage;
    TemplateBase _previousPage;
    /// <summary>
    /// One flag per unit page, true while that page's content exists in the paginator; after
    /// OnChangePage only indexes within one of the current page can be true.
    /// </summary>
    bool[] _loadedPages;
    Camera _uiCamera;
    /// <summary>
    /// When true, Update skips ApiUpdate on the current page; set and cleared by StopPageUpdate and
    /// ResumePageUpdate.
    /// </summary>
    bool _stop;

    Button _buttonNext;

    /// <summary>
    /// Animator parameter hash of _onTriggerString, computed once in Awake and used for the bottom
    /// shadow bool.
    /// </summary>
    int _onTrigger;

    /// <summary>
    /// Makes LoadingScreen.DoneLoading fire once; ApiStart resets it to false.
    /// </summary>
    bool _doneLoading = false;

    void Awake()
    {
        if (Inst != null && Inst != this)
        {
            // Destroying the duplicate keeps Inst pointing at the first book.
            Destroy(gameObject);
        }
        else
        {
            Inst = this;
            // The camera comes from the Canvas containing the paginator, and SetCameraActive
            // toggles it later.
            _uiCamera = _paginator.GetComponentInParent<Canvas>().worldCamera;

            _buttonNext = _next.GetComponentInChildren<Button>();
            Time.timeScale = 1;

            // Enabling and then hiding instantly leaves these panels enabled but hidden until they
            // are shown.
            _loadingMsg.gameObject.SetActive(true);
            _loadingMsg.Hide(instant: true);
            _closeMenu.gameObject.SetActive(true);
            _closeMenu.Hide(instant: true);

            _onTrigger = Animator.StringToHash(_onTriggerString);

            GlobalValues.AutoRotate();
        }
    }

    private void ApiStart()
    {
        GlobalValues.SetGameDict(_prefabs);

        _buttonNext.Select();
        _doneLoading = false;

        // With no unit selected, a default unit is loaded and given five fixed section names
        // before Load runs.
        if (GlobalValues.currentUnit == null)
        {
            GlobalValues.Inst.LoadDefaultUnit();
            string[] names = { "Portada", "Experimento", "Lecturas", "Actividades", "Desafíos" };
            GlobalValues.currentUnit.SetSectionNames(names);
        }

        StartCoroutine(Load(GlobalValues.currentUnit));
        AudioManager.PlayMusic(null, 0.3f);
    }

    System.Collections.IEnumerator Load(CCourse.Unit aUnit)
    {
        GlobalValues.UnloadUnusedAssets();
        Time.timeScale = 1f;

        // All flags start false, so no page content exists yet when the empty pages are created.
        _loadedPages = new bool[aUnit.PageCount];
        for(int i = 0; i < _loadedPages.Length; i++)
        {
            _loadedPages[i] = false;
        }

        _pageScroll.SetPages(_loadedPages.Length);

        _paginator.CreateEmptyPages(_loadedPages.Length);

        // One frame passes before the paginator recalculates for the screen size, and the loop
        // then waits until it reports ready.
        yield return null;
        _paginator.OnScreenSizeChange();
        while (!_paginator.IsReady())
        {
            yield return null;
        }

        // startUnitAtPart takes priority over startInPage; both jumps are instant, and both flags
        // are cleared below so they only apply to this load.
        if(GlobalValues.startUnitAtPart)
        {
            GoToProgression(GlobalValues.unitProgression, true);
        }
        else if(GlobalValues.startInPage)
        {
            Debug.Log("Go to page: " + GlobalValues.bookPage);
            ChangePage(GlobalValues.bookPage, true);
        }

        yield return null;

        // OnChangePage waits until any running transition ends, so it reads the final current
        // page.
        while(_paginator.IsMoving())
        {
            yield return null;
        }

        GlobalValues.startUnitAtPart = false;
        GlobalValues.startInPage = false;
        // This first call creates the content for the starting page and its neighbours.
        OnChangePage();

        yield return null;

        if (GlobalValues.afterSearchButtons)
        {
            ArrivingFromSearch();
        }

        // Both object groups end up disabled once loading finishes.
        foreach (var item in standaloneEnableObjects)
        {
            item.SetActive(false);
        }

        foreach (var item in torbevanEnableObjects)
        {
            item.SetActive(false);
        }
    }

    private void SelectNothing()
    {

        EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// A page of type "games" gets the games prefab and every other type gets the basic prefab; a
    /// null title is replaced on the page data itself before the template loads it along with the
    /// page's progression.
    /// </summary>
    RectTransform CreatePage(int aPage)
    {
        CCourse.Page page = GlobalValues.currentUnit.GetPage(aPage);

        TemplateBase template;
        switch (page.type)
        {
            case "games":
                template = Instantiate(_prefabs.gamesPage);
                break;

            default:
                template = Instantiate(_prefabs.basicPage);
                break;
        }

        if(page.title == null)
        {
            page.title = string.Empty;
        }

        template.Load(aPage, page, GlobalValues.currentUnit.GetProgression(aPage));

        RectTransform t = template.GetComponent<RectTransform>();

        template.gameObject.SetActive(true);

        return t;
    }

    void Update()
    {
        // Fires on the first frame the current page reports its content as done.
        if (_currentPage != null && !_doneLoading && _currentPage.DoneLoading)
        {
            LoadingScreen.DoneLoading();
            _doneLoading = true;
        }

        if(!_stop && _currentPage != null)
        {
            _currentPage.ApiUpdate();
        }
    }
    /// <summary>
    /// The move happens only if the paginator is ready and running, otherwise the request is
    /// dropped; a section-button call resumes a stopped paginator first so its jump still goes
    /// through. nextPage is not clamped here.
    /// </summary>
    public void ChangePage(int nextPage, bool aInstant = false, bool aFromSectionButton = false)
    {
        if(aFromSectionButton)
        {
            _paginator.Resume();
        }

        if (_paginator.IsReady() && _paginator.IsRunning())
        {
            _paginator.SetPage(nextPage, aInstant);
            ShowButtons();
        }

        // While search-arrival mode is on, each page change re-applies the search lock after its
        // delay.
        if (GlobalValues.afterSearchButtons)
        {
            ArrivingFromSearch();
        }
    }

    /// <summary>
    /// Both arrows hide while the paginator is stopped or uninitialised; otherwise previous shows
    /// unless on page 0 and next shows unless on page Length - 1. standaloneArrows[0] and [1]
    /// follow previous and next, so that array needs at least two entries.
    /// </summary>
    private void ShowButtons()
    {
        if (!_paginator.IsRunning() || !_paginator.Initialized)
        {
            _previous.Hide(instant: false);
            _next.Hide(instant: false);
            return;
        }

        if (_paginator.currentPage > 0)
        {
            _previous.Show(instant: false);
            standaloneArrows[0].gameObject.SetActive(true);
        }
        else
        {
            _previous.Hide(instant: false);
            standaloneArrows[0].gameObject.SetActive(false);
        }

        if (_paginator.currentPage < _paginator.Length - 1)
        {
            _next.Show(instant: false);
            standaloneArrows[1].gameObject.SetActive(true);
        }
        else
        {
            _next.Hide(instant: false);
            standaloneArrows[1].gameObject.SetActive(false);
        }
    }

    public void OnNext()
    {
        // Input is ignored while a transition is running.
        if (_paginator.IsMoving())
            return;

        ChangePage(_paginator.currentPage + 1);
    }

    public void OnPrevious()
    {
        if (_paginator.IsMoving())
            return;

        ChangePage(_paginator.currentPage - 1);
    }

    /// <summary>
    /// The section index is clamped into range and the book jumps to the page stored for that
    /// section; with 5 sections, aPro 7 becomes 4 and -2 becomes 0.
    /// </summary>
    public void GoToProgression(int aPro, bool aInstant = false, bool aFromSectionButton = false)
    {
        if(aPro < 0)
        {
            aPro = 0;
        }
        else if(aPro >= GlobalValues.currentUnit.sections.Length)
        {
            aPro = GlobalValues.currentUnit.sections.Length - 1;
        }

        ChangePage(GlobalValues.currentUnit.sections[aPro],aInstant, aFromSectionButton);
    }

    /// <summary>
    /// For current page c, pages c-1 to c+1 get content if missing, and every other loaded page has
    /// its content removed. Moving from page 4 to 5 creates page 6, removes page 3 and keeps 4 and
    /// 5. After that, the old page gets OnLeave, the new one OnShow, and the index is saved to
    /// GlobalValues.bookPage.
    /// </summary>
    public void OnChangePage()
    {
        for(int i = 0;i < _loadedPages.Length; i++)
        {
            if (i >= _paginator.currentPage - 1 && i <= _paginator.currentPage + 1)
            {
                if (!_loadedPages[i])
                {
                    _paginator.SetPageContent(CreatePage(i), i);
                    _loadedPages[i] = true;

                    // _nextPage and _previousPage are only assigned when that neighbour is newly
                    // created in this pass.
                    if (i == _paginator.currentPage + 1)
                    {
                        _nextPage = _paginator.GetPageContent(i).GetComponent<TemplateBase>();
                    }
                    else if (i == _paginator.currentPage - 1)
                    {
                        _previousPage = _paginator.GetPageContent(i).GetComponent<TemplateBase>();
                    }
                }
            }
            else if (_loadedPages[i])
            {
                _paginator.RemovePageContent(i);
                _loadedPages[i] = false;
            }
        }

        if (_currentPage != null)
        {
            _currentPage.OnLeave();
        }

        _currentPage = _paginator.GetCurrentPageContent().GetComponent<TemplateBase>();
        _currentPage.OnShow();

        GlobalValues.bookPage = _paginator.currentPage;

        // In search-arrival mode the arrows and the scroll selection are left untouched.
        if (!GlobalValues.afterSearchButtons)
        {
            ShowButtons();
            _pageScroll.SelectPage(_paginator.currentPage);
        }
        
        // The home button shows only on the last page, and never while search-arrival mode is on.
        if(_paginator.currentPage == _paginator.GetLastPageIndex() && !GlobalValues.afterSearchButtons)
        {
            ShowHomeButton(true);
        }
        else
        {
            ShowHomeButton(false);
        }
    }

    public int GetGameScene(string aGame)
    {
        return GlobalValues.GetGameScene(aGame);
    }

    public void StopPagination()
    {
        // Stop is only called on a running paginator, so a second call does nothing.
        if(_paginator.IsRunning())
        {
            _paginator.Stop();
        }
    }

    public void ResumePagination()
    {
        _paginator.Resume();
        ShowButtons();
    }

    public void StopPageUpdate()
    {
        _stop = true;
    }

    public void ResumePageUpdate()
    {
        _stop = false;
    }

    public void StopAll()
    {
        StopPagination();
        StopPageUpdate();
    }

    /// <summary>
    /// Reverses StopAll, and also re-enables the book UI and the current page's interactions.
    /// </summary>
    public void ResumeAll()
    {
        SetBookActive(true);
        ResumePagination();
        ResumePageUpdate();

        if(_currentPage != null)
        {
            _currentPage.ResumeInteractions();
        }
    }

    public void SetCameraActive(bool aVal)
    {
        _uiCamera.gameObject.SetActive(aVal);
    }

    public void SetBookActive(bool aState)
    {
        _bookUI.SetActive(aState);
    }

    public Camera GetCamera()
    {
        return _paginator.GetCamera();
    }

    public void GoToMainMenu()
    {
        // The scene change is deferred to the next frame through ExecuteNextFrame.
        GlobalValues.ExecuteNextFrame(GlobalValues.LoadMainMenu);
    }

    public void Logout()
    {
        GlobalValues.ExecuteNextFrame(GlobalValues.LogoutFromBook);
    }

    public void Quit()
    {
        GlobalValues.Quit();
    }

    public void LogoutAndQuit()
    {
        GlobalValues.ExecuteNextFrame(GlobalValues.LogoutAndQuitFromBook);
    }

    public void Minimize()
    {
        GlobalValues.OnMinimizeButtonClick();
    }

    public void GoToGame()
    {
        GlobalValues.ExecuteNextFrame(
            delegate
            {
                LoadingScreen.Load(GlobalValues.DeckScene);
            }
            );
    }

    public bool PageIsMoving()
    {
        return _paginator.IsMoving();
    }

    public string GetUnitTitle()
    {
        return UnitTitle;
    }

    public void RebuildLayout()
    {
        // The method group binds to the page that is current at call time, even if the page
        // changes before the next frame.
        GlobalValues.ExecuteNextFrame(_currentPage.RebuildLayout);
    }

    public void Save()
    {
        GlobalValues.Save();
    }

    public void ShowBottomShadow()
    {
        _shadowAnimator.SetBool(_onTrigger, true);
    }
    public void HideBottomShadow()
    {
        _shadowAnimator.SetBool(_onTrigger, false);
    }

    public TemplateBase GetCurrentPage()
    {
        return _currentPage;
    }
    
    public void CalculateStandaloneArrows()
    {
        foreach (var item in standaloneArrows)
        {
            // Each arrow's width becomes half the margin percentage of the screen width; 1920 px
            // at 10 percent gives 1920*10/200 = 96.
            item.sizeDelta = new Vector2(Screen.width * GlobalValues.Inst._standaloneMarginPercent/200, item.sizeDelta.y);
        }
    }

    public void CreateCurrentPagePDF()
    {

    }

    public void CreateBookPDF()
    {
        // The PDF message stays visible until HideLoadingMsg is called.
        ShowLoadingMsg(_creatingPDFMsg);
    }

    public void ShowLoadingMsg(string aMsg)
    {
        _loadingMsg.Show(instant: false);
        _loadingMsgText.text = aMsg;
    }

    public void HideLoadingMsg()
    {
        _loadingMsg.Hide(instant: false);
    }

    public void ShowHomeButton(bool showIt)
    {
        if (showIt)
            _lastPageHomeButton.Show(false);
        else
            _lastPageHomeButton.Hide(false);
    }

    /// <summary>
    /// Passes a delay argument of 1 to ExecuteAfterTime. When it runs, it sets search-arrival mode,
    /// shows the after-search panel and locks the page scroll on the stored page. It then refreshes
    /// the arrows while the paginator is still running, disables the menu button, and finally stops
    /// pagination and page updates.
    /// </summary>
    void ArrivingFromSearch()
    {
        GlobalValues.ExecuteAfterTime(delegate 
        {
            GlobalValues.afterSearchButtons = true;

            _afterSearchPanel.Show(false);

            _pageScroll.DisableScrolling();
            _pageScroll.SelectPage(GlobalValues.bookPage);

            ShowButtons();

            CBookMenu.Inst.DisableMenuButton();
            StopAll();
        }, 1);
        
    }

    /// <summary>
    /// Undoes the search lock: pagination and the page updates stopped by StopAll resume.
    /// </summary>
    public void StayFromSearch()
    {
        // Clearing the flag first keeps later page changes from re-entering search mode and lets
        // OnChangePage manage the arrows again.
        GlobalValues.afterSearchButtons = false;

        ResumePagination();
        ResumePageUpdate();

        _afterSearchPanel.Hide(false);

        _pageScroll.EnableScrolling();

        CBookMenu.Inst.EnableMenuButton();
    }
}

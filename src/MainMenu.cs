using DoozyUI;
using System;
using UnityEngine.UI;
using UnityEngine;

public class MainMenu : MonoBehaviour {

    public const string KEY = "activationKey";
    public const int ACTIVITIES = 2;
    public const int TASKS = 3;
    const string REVOKE = "revoke";

    [SerializeField] private UIElement[] _menues;
    [SerializeField] public ConfirmMenu confirmMenu;
    [SerializeField] private GameObject _navBar;
    [SerializeField] private GameObject _minimizeButton;
        
    [SerializeField] private UIElement _userRating;
    [SerializeField] private KeyMenu _keyMenu;

    [SerializeField] private UIElement _closeMenu;
    [SerializeField] private GameObject[] _quitButtons;
    [SerializeField, Header("Teclas en PC")] private KeyCode[] _quitKey;

    [SerializeField, Header("Para Offline")] private UIElement _offlineSplash;
    [SerializeField] private GameObject[] _offlineEnabledObjects;
    [SerializeField] private GameObject[] _offlineDisabledObjects;

    [SerializeField, Header("Para CCNN")] private Image[] imagesToChange;
    [SerializeField] private Sprite[] CCNN1_sprites;
    [SerializeField] private Sprite[] CCNN2_sprites;
    [SerializeField] private GameObject[] CCNN1_ONLY_objs;
    [SerializeField] private GameObject[] CCNN2_ONLY_objs;
    [SerializeField] private GameObject[] Torbevan_objs;
    [SerializeField] private GameObject[] credits;
    [SerializeField] private int _menu = 1;
    [SerializeField] private string _userRatingMessage = "¿Calificar aplicación?";
    [SerializeField] private string _userRatingYes = "Calificar";
    [SerializeField] private string _userRatingNo = "Más tarde";

    [SerializeField, Header("Tamaños según plataforma")] private RectTransform logoGameObject;
    [SerializeField] private RectTransform unitList;
    [SerializeField] private float standaloneUnitListUpperMargin;
    [SerializeField] private RectTransform logoutButtons;
    [SerializeField] private Vector2 mobileLogoutButtonSize;
    
    [Header("Other")]
    public CCourse.Unit unit;
    public CCourse course;
    [SerializeField, Header("Textos de confirmación"), TextArea]
    private string _confirmResetText = "¿Estás seguro?\nSe perderán todos los datos guardados de las opciones.";
    [SerializeField, TextArea]
    private string _confirmDeleteSaveText = "¿Estás seguro?\nSe restaurará la configuración inicial y se perderán los datos de actividades y juegos.";
    [SerializeField, TextArea]
    private string _confirmRemoveDataText = "¿Estás seguro?\nSe borrarán todos los datos guardados localmente y se deberán volver a descargar si se quiere acceder a ellos.";
    [SerializeField, TextArea]
    private string _confirmForceUpdateText = "¿Estás seguro?\nPuede llevar unos minutos en actualizar.";
    [SerializeField, TextArea]
    private string _confirmUpdateAppText = "Hay una versión nueva disponible.\nTe recomendamos descargarla ahora.";

    [SerializeField, Header("Update")]
    private float updatePopupDelay = 5f;
    [SerializeField]
    private string standaloneUpdateUrl = "http://downloads.example/descarga/";
    [SerializeField]
    private string androidUpdateUrl = "http://play.google.com/store/apps/details?id=YOUR_APP_ID";
    [SerializeField]
    private string iosUpdateUrl = "https://itunes.apple.com/app/idYOUR_APP_ID";

    [SerializeField]
    private float standaloneLogoHeight = 90f;

    private int _currentMenu;

    public UIElement CurrentMenu {
        get { return _menues[_currentMenu]; }
    }

    private static Action qc;

    public static MainMenu Inst { get; private set; }

    /// <summary>
    /// Inst is replaced by whichever instance wakes last. credits needs at least two entries or the
    /// indexing below throws.
    /// </summary>
    private void Awake() {
        Inst = this;
        _offlineSplash.gameObject.SetActive(false);
        //CCNN:
        foreach (GameObject tObj in CCNN1_ONLY_objs)
        {
            tObj.SetActive(false);
        }
        foreach (GameObject tObj in CCNN2_ONLY_objs)
        {
            tObj.SetActive(false);
        }

        credits[0].SetActive(true);
        credits[1].SetActive(false);

        GlobalValues.Portrait();
    }

    /// <summary>
    /// Every menu is activated and only GlobalValues.menu is shown, the rest hidden instantly. An
    /// out-of-range stored index falls back to 0.
    /// </summary>
    private void ApiStart() {
        if (GlobalValues.menu < 0 || GlobalValues.menu >= _menues.Length) {
            GlobalValues.menu = 0;
        }

        UIElement tMenu;
        for (int i = 0; i < GlobalValues.menu; i++) {
             tMenu = _menues[i];
            tMenu.gameObject.SetActive(true);
            tMenu.Hide(true);
        }

        tMenu = _menues[GlobalValues.menu];
        tMenu.gameObject.SetActive(true);
        tMenu.Show(true);

        for (int i = GlobalValues.menu + 1; i < _menues.Length; i++) {
            tMenu = _menues[i];
            tMenu.gameObject.SetActive(true);
            tMenu.Hide(true);
        }

        _currentMenu = GlobalValues.menu;
        BottomMenu.Inst.SelectMenu(_menues[_currentMenu]);
        // After use, the stored index is overwritten with the inspector default, so the next scene
        // load starts at _menu unless something sets it again.
        GlobalValues.menu = _menu;

        // The last search survives only when returning from a book opened through search results,
        // where SearchMenu.Start replays it.
        if (!GlobalValues.afterSearchButtons)
        {
            GlobalValues.lastSearch = string.Empty;
        }
                
        logoutButtons.sizeDelta = mobileLogoutButtonSize;
        _minimizeButton.SetActive(false);
        HideQuitButtons();
    }
    
    /// <summary>
    /// Switching is deferred one frame through GlobalValues.ExecuteNextFrame.
    /// </summary>
    public void ShowMenu(UIElement aMenu) {
        GlobalValues.ExecuteNextFrame(() => DoShowMenu(aMenu));
    }

    /// <summary>
    /// The current menu is hidden even if aMenu is not in _menues. In that case nothing is shown
    /// and _currentMenu keeps its old index.
    /// </summary>
    private void DoShowMenu(UIElement aMenu) {
        _menues[_currentMenu].Hide(false);

        for (int i = 0; i < _menues.Length; i++) {
            UIElement tMenu = _menues[i];
            if (tMenu == aMenu) {
                _currentMenu = i;
                tMenu.Show(false);
                break;
            }
        }
    }

    public void LoadGame() {
        GlobalValues.Inst.InCardGame = true;
        GlobalValues.Landscape();
        GlobalValues.ExecuteAfterTime(() => LoadingScreen.Load(GlobalValues.GameMapScene), 1f);
    }

    /// <summary>
    /// Clearing these flags inside the deferred call means a LoadBookAtPart or search load queued
    /// the same frame can be overridden before GlobalValues.LoadBook reads them.
    /// </summary>
    public void LoadBook(CCourse.Unit aUnit) {
        GlobalValues.ExecuteNextFrame(()=> {
            GlobalValues.startUnitAtPart = false;
            GlobalValues.startInPage = false;
            GlobalValues.afterSearchButtons = false;

            GlobalValues.LoadBook(aUnit, course);
        } );
    }

    public void LoadCurrentUnit() {
        LoadBook(unit);
    }

    public void LoadBookAtPart(CCourse.Unit aUnit, int aProgression) {
        GlobalValues.unitProgression = aProgression;
        GlobalValues.startUnitAtPart = true;
        GlobalValues.afterSearchButtons = false;
        SetUnit(aUnit, course);

        GlobalValues.ExecuteNextFrame(()=>GlobalValues.LoadBook(aUnit, course) );
    }

    public void LoadBookAtPart(int aProgression) {
        LoadBookAtPart(unit, aProgression);
    }

    /// <summary>
    /// A page number of -1 means open at the unit start. startInPage is left as it was in that
    /// case.
    /// </summary>
    public void LoadBookFromSearch(CCourse.Unit aUnit, CCourse aCourse, int aPageNumber = -1) {
        aUnit.SetSectionNames(IndexPopup.GetDefaultSectionNames());

        GlobalValues.afterSearchButtons = true;
        GlobalValues.startUnitAtPart = false;
        SetUnit(aUnit, aCourse);

        if (aPageNumber != -1) {
            GlobalValues.bookPage = aPageNumber;
            GlobalValues.startInPage = true;
        }

        GlobalValues.ExecuteNextFrame(() => GlobalValues.LoadBook(aUnit, aCourse));
    }
    public void DontBotherRating() {
        GlobalValues.dontBotherRating = true;
    }

    public void ShowRatingMessage() {
        confirmMenu.Show(_userRatingMessage, val => {
            if (val) {
                ShowMenu(_userRating); 
            } else {
                DontBotherRating();
            }
        }, _userRatingYes, _userRatingNo, false);
    }

    public void SetUnit(CCourse.Unit aData, CCourse aCourse) {
        unit = aData;
        course = aCourse;
    }

    public void ShowSplash() {
        _offlineSplash.gameObject.SetActive(false);
        ShowMenu(_menues[0]);
        ShowNavBar(false);
    }
    public void RefreshStudentsList() {
        // The students menu is expected at index 4 of _menues with a StudentsMenu component.
        StudentsMenu students = _menues[4].GetComponent<StudentsMenu>();
        students.RefreshList();
    }

    public void ShowNavBar(bool show)
    {
        _navBar.SetActive(show);
    }

    public void HideQuitButtons() {
        foreach (GameObject g in _quitButtons)
            g.SetActive(false);
    }

    public void ConfirmQuit() {
        GlobalValues.ExecuteNextFrame(() => _closeMenu.Show(false));
    }


    public void ConfirmResetDefault()
    {
        confirmMenu.Show(_confirmResetText, ResetDefault, "Sí", "No", false);
    }

    public void ConfirmRemoveData()
    {
        confirmMenu.Show(_confirmRemoveDataText, RemoveData, "Sí", "No", false);
    }

    private void ResetDefault(bool aValue)
    {
        if (aValue)
        {
            SaveData.Reset();
            CGameSave.Reset();
            COptions.Reset();
            GlobalValues.LoadMainMenu();
        }
    }

    /// <summary>
    /// Local courses and the assets folder under dataPath are deleted before logging out, so all
    /// content must be downloaded again.
    /// </summary>
    public void RemoveData(bool aValue)
    {
        if (!aValue)
        {
            return;
        }

        CCourseRetriever.RemoveAllLocalCourses();
        CIO.RemoveDirectoryAndAllItsContent(COptions.Inst.dataPath + "/assets/");
        GlobalValues.Logout();
    }

    public void ForceUpdate()
    {
        confirmMenu.Show(_confirmForceUpdateText, RemoveCourses, "Sí", "No", false);
    }
    /// <summary>
    /// This does the same deletion as RemoveData and relies on the redownload to refresh content.
    /// </summary>
    private void RemoveCourses(bool aValue)
    {
        if (!aValue)
        {
            return;
        }

        CCourseRetriever.RemoveAllLocalCourses();
        CIO.RemoveDirectoryAndAllItsContent(COptions.Inst.dataPath + "/assets/");
        GlobalValues.Logout();
    }

    public void Quit() {
        GlobalValues.Quit();
    }

    public void Minimize()
    {
        GlobalValues.OnMinimizeButtonClick();
    }

    /// <summary>
    /// Each configured quit key toggles the close menu open or closed.
    /// </summary>
    public void Update() {
        if (QuitPressed()) {
            if (!_closeMenu.isVisible) {
                _closeMenu.Show(false);
            } else {
                _closeMenu.Hide(false);
            }
        }
    }

    bool QuitPressed() {
        for (int i = 0; i < _quitKey.Length; i++) {
            if (Input.GetKeyDown(_quitKey[i]))
                return true;
        }
        return false;
    }

    public void ShowUpdatePopup()
    {
        // Delay to make sure all the asynchronous network calls that need online connectivity from other scripts (Eg. StudentsMenu.GetStudentResults; CCourseRetriever.InitiateDownload) were done.        
        GlobalValues.ExecuteAfterTime(() => Inst.confirmMenu.Show(_confirmUpdateAppText, GoToUpdatePage, "Sí", "No", false), updatePopupDelay);
    }

    private void GoToUpdatePage(bool aValue)
    {
        if (aValue)
        {
            Application.OpenURL(GetUpdateUrl());
        }
    }

    /// <summary>
    /// The store's URL on Android and iOS, the download page on every other platform.
    /// </summary>
    private string GetUpdateUrl()
    {
#if UNITY_ANDROID
        return androidUpdateUrl;
#elif UNITY_IOS
        return iosUpdateUrl;
#else
        return standaloneUpdateUrl;
#endif
    }
}

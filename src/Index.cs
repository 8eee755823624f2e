/*
 * Builds the scrollable course index. FillCourses reads local courses and first downloads all
 * images through CLoadContent, unless they are already downloaded or the app is offline. LoadUnits
 * then replaces the buttons with a title per course followed by its units, any extra units under a
 * second root, and one card-game button. Update polls CheckIfDoneLoading until every listed button
 * reports doneLoading, then hides the overlay and tells LoadingScreen. FillCourses also derives
 * the maximum game level from grade titles. Scale and anchors depend on screen aspect and are
 * recomputed on screen size changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//Esta clase genera los botones en el indice segun los cursos obtenidos, a la vez que revisa los cursos del acceso directo para mostrar el index
// asimismo esta calcula el escalado del content y setea el caso de screensize change
public class Index : MonoBehaviour
{
    public static Index Inst { get; private set; }

    [SerializeField]
    GameObject _studentTutorial;
    [SerializeField]
    GameObject _studentTutorialDesktop;
    [SerializeField]
    GameObject _teacherTutorial;

    [SerializeField]
    IndexPopup _indexPopup;
    
    [SerializeField]
    UnitButton _unitButtonPrefab;
    [SerializeField]
    UnitButton _courseTitlePrefab;

    [SerializeField]
    GameObject _cardGameButtonPrefab;

    [SerializeField]
    Transform _unitsRoot;
    [SerializeField]
    Transform _extraRoot;
    [SerializeField]
    VerticalLayoutGroup _content;

    [SerializeField]
    BookData _bookData;
    public string[] _defaultSectionNames;
    [SerializeField]
    ScrollRect _scroll;
    [SerializeField]
    GameObject[] _offlineDisabledButtons;

    [SerializeField]
    Sprite[] CCNN_CourseImages;

    /// <summary>
    /// Created by the first ClearButtons call; holds course titles, units and extra units, but not
    /// the card-game button.
    /// </summary>
    List<UnitButton> _buttons;
    RectTransform _contentTf;

    /// <summary>
    /// Update polls only after ClearButtons has run and until loading finishes.
    /// </summary>
    bool doneLoading;
    bool clearedButtons;

    GameObject CardGameButtonObject;

    /// <summary>
    /// Horizontal inset of the content on each side, chosen by aspect ratio in AdjustButtonWidth.
    /// </summary>
    [SerializeField, Header("Index adjustments according to screen size")]
    float percentile_16_9 = 0.26f;
    [SerializeField]
    float percentile_16_10 = 0.23f;
    [SerializeField]
    float percentile_others = 0.21f;

    void Awake()
    {
        Inst = this;
        _contentTf = _content.GetComponent<RectTransform>();
        // Removed again in OnDestroy.
        MobileEvents.AddOnScreenSizeChange(OnScreenSizeChange); // agrega la 'llamada' a la funcion, no sucede aqui
    
    }
    public void FillCourses()
    {
        // Reset here because LoadUnits may run later, after the download callback.
        doneLoading = false;
        clearedButtons = false;
        CCourse[] tCourses = CCourseRetriever.GetLocalCourses();

        if (!GlobalValues.contentDownloaded && !CCourseRetriever.Offline)
        {
            print("no descargó todo");
            CLoadContent.Inst.DownloadAllImages(tCourses, () =>
            {
                LoadUnits(tCourses);
            });
        }
        else
        {
            print("descargó todo");
            LoadUnits(tCourses);
        }

        // definimos un nivel máximo para preguntar en los videojuegos
        int tMax = 1;
        // Starts at 1, so with no numeric grade the maximum level is 1.
        int tValue = 1;
        bool tFlag = false;
        foreach (CCourse a in tCourses)
        {
            // Only the first character is parsed; "3rd" gives 3, "10" gives 1, and a title
            // starting with a letter is skipped.
            tFlag = Int32.TryParse(a.grade.title[0].ToString(), out tValue);
            // Int32.TryParse retorna true si el contenido del string se pudo parsear a un entero. 
            // la variable se pone como referencia y parsea directamente ahí, el bool queda en true
            if(tFlag)
            {
                // seteo ruso en mayusculas pequeñas en los niveles 1 y 2, los más altos no tienen contenido del alfabeto ruso
                if(tValue < 3)
                {
                    // Any course with a grade below 3 turns small caps on; nothing here turns them
                    // off again.
                    GlobalValues.SetSmallCaps(true, true);
                }
                if(tValue > tMax)
                {
                    tMax = tValue;
                }
            }
        }
        // Computed right away, even when LoadUnits is still waiting on a download; grades "1", "4"
        // and "B" give 4.
        GlobalValues.maxGameLevel = tMax;
    }
    void LoadUnits(CCourse[] aCourses)
    {
        // This also removes every scroll listener, so those added below replace the earlier ones
        // instead of piling up.
        ClearButtons();

        int tIndex;
        foreach (CCourse a in aCourses)
        {
            tIndex = 0;
            UnitButton tCourseButton = Instantiate(_courseTitlePrefab, _unitsRoot, false);
            tCourseButton.Mask = _scroll.viewport;
            tCourseButton.SetCourse(a);
            _buttons.Add(tCourseButton);
            // The lambda captures this iteration's button, so each listener checks its own button.
            _scroll.onValueChanged.AddListener((Vector2 aPos) =>
            {
                tCourseButton.CheckIfVisible();
            });
            // Titles load their image once here, while unit buttons call SetImage(false) again on
            // every scroll change.
            tCourseButton.SetImage(false);
            
            foreach (CCourse.Unit b in a.units)
            {
                UnitButton tButton = Instantiate(_unitButtonPrefab, _unitsRoot, false);
                tButton.Mask = _scroll.viewport;
                // tIndex restarts at 0 for each course, so it is the unit's position within that
                // course.
                tButton.SetUnit(tIndex, b, a);
                _buttons.Add(tButton);
                _scroll.onValueChanged.AddListener((Vector2 aPos) =>
                {
                    tButton.CheckIfVisible();
                    tButton.SetImage(false);
                });
                tIndex++;
            }
        }
        //ForceRebuildLayoutImmediate: stops circular dependencies on Layout vs RectTransform
        //Force updating the Elements size
        LayoutRebuilder.ForceRebuildLayoutImmediate(_unitsRoot as RectTransform);

        // Extra units get a null course, no Mask and no scroll listener.
        CCourse.Unit[] tExtraUnits = CCourseRetriever.GetLocalUnits();
        if (tExtraUnits.Length > 0)
        {
            _extraRoot.gameObject.SetActive(true);
            tIndex = 0;
            foreach (CCourse.Unit b in tExtraUnits)
            {
                UnitButton tButton = Instantiate(_unitButtonPrefab, _extraRoot, false);
                tButton.SetUnit(tIndex, b, null);
                _buttons.Add(tButton);
                tIndex++;
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(_extraRoot as RectTransform);
        }
        else
        {
            _extraRoot.gameObject.SetActive(false);
        }

        // ClearButtons destroys and nulls this button, so each rebuild recreates it at the end of
        // the units root; it is not in _buttons and does not count toward loading.
        if(CardGameButtonObject == null)
        {
            CardGameButtonObject = Instantiate(_cardGameButtonPrefab, _unitsRoot, false);
        }
        CalculateIndexScale();
        AdjustButtonWidth();
        // Checks once now; if not done, Update keeps polling each frame.
        CheckIfDoneLoading();
    }

    void ClearButtons()
    {
        _scroll.onValueChanged.RemoveAllListeners();
        if (_buttons != null)
        {
            foreach (UnitButton a in _buttons)
            {
                // Unity's overloaded null check skips buttons already destroyed elsewhere.
                if (a != null && a.gameObject != null)
                {
                    Destroy(a.gameObject);
                }
            }
            _buttons.Clear();
        }
        else
        {
            _buttons = new List<UnitButton>();
        }
        Destroy(CardGameButtonObject);
        CardGameButtonObject = null;
        clearedButtons = true;
    }

    void Update()
    {
        if (!doneLoading && clearedButtons)
        {
            if (!CheckIfDoneLoading())
            {
                // Keeps the loading screen updating every frame until all buttons are ready.
                LoadingScreen.ForceUpdate();
            }
        }
    }
    public bool CheckIfDoneLoading()
    {
        if (_buttons != null)
        {
            int tCounter = 0;
            foreach (UnitButton a in _buttons)
            {
                if (a.doneLoading)
                {
                    tCounter++;
                }
            }
            // With no buttons, 0 >= 0 counts as done at once.
            if (tCounter >= _buttons.Count)
            {
                doneLoading = true;
                CLoadContent.Inst.HideLoading();
                LoadingScreen.ForceUpdate();
                LoadingScreen.DoneLoading();
                return true;
            }
        }
        return false;
    }
    void OnEnable()
    {
        // Spacing is zeroed and the saved value restored one frame later, so the layout group sees
        // a change between frames.
        float tSpacing = _content.spacing;
        _content.spacing = 0;
        GlobalValues.ExecuteNextFrame(()=>
        {
            _content.spacing = tSpacing;
        }, 1);
    }
    public void ShowTutorials()
    {
    }
    public void CalculateIndexScale()
    {
        if (Screen.width > Screen.height)
        {
            // Only in landscape is the scale reduced; _standaloneScalePercent of 20 gives 0.8, and
            // portrait resets it to 1.
            _contentTf.localScale = new Vector3(1 - (GlobalValues.Inst._standaloneScalePercent / 100.0f), 1 - (GlobalValues.Inst._standaloneScalePercent / 100.0f), 1);
        }
        else
        {
            _contentTf.localScale = new Vector3(1, 1, 1);
        }
    }
    public void AdjustButtonWidth()
    {
        // With 1920x1080 (1.78) the inset is 0.26, giving anchors 0.26 to 0.74; 1280x800 (1.6)
        // gives 0.23; 1024x768 (1.33) gives 0.21. Below 1.2 or in portrait it stays 0, which is
        // full width.
        float tAnchor = 0;
        if (Screen.width > Screen.height)
        {
            float tScreenRatio = (float)Screen.width / (float)Screen.height;
            if(tScreenRatio >= 15.55f / 9.0f)
            {
                tAnchor = percentile_16_9;
            }
            else if(tScreenRatio >= 15.5f / 10.0f)
            {
                tAnchor = percentile_16_10;
            }
            else if(tScreenRatio >= 12.0f / 10.0f)
            {
                tAnchor = percentile_others;
            }
        }
        _contentTf.anchorMin = new Vector2(tAnchor, _contentTf.anchorMin.y);
        _contentTf.anchorMax = new Vector2(1 - tAnchor, _contentTf.anchorMax.y);
    }
    public void ShowIndex(int aUnit, CCourse.Unit aData, CCourse aCourse)
    {
        MainMenu.Inst.SetUnit(aData, aCourse);
        // The last argument is true when the unit has exactly one section.
        _indexPopup.Show(aUnit, aData, aData.sections.Length == 1);
    }

    public void OnScreenSizeChange()
    {
        CalculateIndexScale();
        AdjustButtonWidth();
    }
    void OnDestroy()
    {
        MobileEvents.RemoveOnScreenSizeChange(OnScreenSizeChange);
    }
    public Sprite CCNNCourseImage(int aGrade)
    {
        // aGrade is 1-based, so grade 1 maps to element 0.
        return CCNN_CourseImages[aGrade - 1];
    }
}

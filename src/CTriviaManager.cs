/*
 * Runs a trivia round. A category is chosen on one menu, SetQuestion draws a question for it onto
 * the question panel, and each answer comes back through ChangeCombo. A correct answer grows the
 * streak and may raise and save the record, while a wrong one zeroes the streak and clears every
 * question's used flag. After a delay, ComboFeedback stacks or drops book objects, fills the combo
 * meter and then calls CheckLevel, whose level-up schedules LevelUpFeedback after a second delay.
 * ApiStart must run after Awake, since it creates the book list and finds the question panel that
 * SetQuestion uses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DoozyUI;
using GlobalTypes;

public class CTriviaManager : MonoBehaviour
{
    [SerializeField]
    private FeedbackSystem _feedbackSystem;

    public FeedbackSystem Feedback { get { return _feedbackSystem; } }
    /// <summary>
    /// Set in Awake, so other scripts reach whichever instance ran Awake last.
    /// </summary>
    public static CTriviaManager Inst { get; private set; }

    [SerializeField]
    private CTriviaData _data;
    [SerializeField]
    private UIElement _catSelect;
    [SerializeField]
    private UIElement _question;
    /// <summary>
    /// Number of random draws SetQuestion makes looking for an unused question whose text differs
    /// from the last one shown.
    /// </summary>
    [SerializeField]
    private int _triesUntilGivingUpFindingQuestion;

    [SerializeField]
    private ConfirmMenu _confirmMenu;
    [SerializeField]
    [TextArea]
    private string _confirmMsg = "¿Seguro que deseas volver al menu?";

    private int _record;
    [SerializeField]
    private int _maxLevel;
    private string _lastQuestion;

    [SerializeField]
    [Header("Level")]
    private TextMeshProUGUI _levelText;

    private int _level;
    /// <summary>
    /// Streak needed to leave each level, indexed by the current level; both CheckLevel and the
    /// meter fill read it.
    /// </summary>
    [SerializeField]
    private int[] _comboForNextLevel;
    [SerializeField]
    private ParticleSystem _partConfetti;

    private int _combo;
    [SerializeField]
    [Header("Combo")]
    private TextMeshProUGUI _comboText;
    [SerializeField]
    private UIElement _comboImage;
    [SerializeField]
    private Transform _comboFloor;
    [SerializeField]
    private GameObject[] _bookPrefs;
    [SerializeField]
    private float _bookVerticalSeparation;
    [SerializeField]
    private Image _comboMeter;
    [SerializeField]
    private Sprite[] _comboMeterSprites;
    [SerializeField]
    private Image _comboMeterFluid;
    [SerializeField]
    private Animator _comboMeterAnimator;
    [SerializeField]
    private float _timeLevelUpFeedbackWait = 1.5f;
    [SerializeField]
    private float _timeComboFeedbackWait = 1f;

    [SerializeField]
    [Header("Record")]
    private TextMeshProUGUI _recordText;
    [SerializeField]
    private GameObject _newRecordText;

    [SerializeField]
    private AudioClip _fxFail;
    [SerializeField]
    private AudioClip _fxLevelUp;
    [SerializeField]
    private AudioClip _fxWheelSpin;
    private bool _canSpin;

    List<string> _categoryNames;
    List<GameObject> _comboBooks;

    private AudioSource audiosource;

    private UIElement _currentMenu;
    private CQuestionPanel _questionPanel;

    void Awake()
    {
        Inst = this;

        GlobalValues.Portrait();

        _confirmMenu.gameObject.SetActive(true);
        audiosource = GetComponent<AudioSource>();

        SetCanSpin(true);
    }

    void ApiStart()
    {
        // Zeroing the delay for this one call schedules the startup reset with no feedback wait;
        // the configured wait is then restored.
        float t = _timeComboFeedbackWait;
        _comboBooks = new List<GameObject>();
        _timeComboFeedbackWait = 0;
        ChangeCombo(false);
        _timeComboFeedbackWait = t;

        _currentMenu = _catSelect;
        _question.Hide(true);
        _catSelect.Show(true);

        _questionPanel = _question.GetComponent<CQuestionPanel>();

        LoadRecord();

        LoadingScreen.DoneLoading();
        GlobalValues.Portrait();
    }

    public int NumCategories()
    {
        return _data.categories.Length;
    }

    /// <summary>
    /// Records one answer. The counter text changes at once, but ComboFeedback, and with it
    /// CheckLevel, runs only after _timeComboFeedbackWait, so the level follows the streak with
    /// that delay.
    /// </summary>
    public void ChangeCombo(bool pResult, string category = null)
    {
        if (pResult)
        {
            _combo++;
            // Strictly greater, so tying the record does not count; during a record streak this
            // saves on every correct answer.
            if (_combo > _record) UpdateRecord();
        }
        else
        {
            _newRecordText.SetActive(false);
            _combo = 0;
            ResetQuestions();
        }

        GlobalValues.ExecuteAfterTime(() => { ComboFeedback(pResult, category); }, _timeComboFeedbackWait);

        _comboText.text = _combo.ToString();
    }

    public int GetCombo()
    { return _combo; }

    public void CheckLevel()
    {
        // Compares for equality, so the level only rises on the exact answer that reaches the
        // threshold for the current level; past the last threshold the level stays.
        if (_level < _comboForNextLevel.Length && _combo == _comboForNextLevel[_level])
        {
            // _level changes now, while the visible level-up waits _timeLevelUpFeedbackWait.
            _level++;
            GlobalValues.ExecuteAfterTime(() => { LevelUpFeedback(); }, _timeLevelUpFeedbackWait);
        }
        else if (_combo == 0)
        {
            // A miss drops the player back to displayed level 1 at once, with no delayed feedback.
            _level = 0;
            _levelText.text = (_level + 1).ToString();
        }
    }

    public int GetLevel()
    { return _level; }

    void ComboFeedback(bool correct, string category = null)
    {
        if (correct)
        {
            _comboImage.Show(false);

            // A null or unmatched category name keeps index 0 and uses the first book prefab.
            int i = 0;
            switch (category)
            {
                case "Tiempo":
                    i = 0;
                    break;
                case "Ciudadanía":
                    i = 1;
                    break;
                case "Espacio":
                    i = 2;
                    break;
                default:
                    break;
            }

            GameObject o = Instantiate(_bookPrefs[i], _comboFloor);
            // Each book sits one separation above the previous one, so the stack height follows
            // the number of books held.
            o.transform.localPosition = new Vector3(0, _bookVerticalSeparation * _comboBooks.Count, 0);
            _comboBooks.Add(o);


            // Computed before CheckLevel below, so it uses the level as it stood before this
            // answer. At level 0 with a first threshold of 5, a streak of 2 gives 2 / 4 = 0.5 and
            // a streak of 4 fills the meter. At level 1 with thresholds 5 and 10, a streak of 7
            // gives 2 * (7 - 5) / 10 = 0.4.
            float fluidAmount = 0;
            if (_level == 0) fluidAmount = _combo / ((_comboForNextLevel[0] - 1) * 1.0f);
            else if (_level < _comboMeterSprites.Length) fluidAmount = (_level + 1) * ((_combo - _comboForNextLevel[_level - 1] * 1.0f) / _comboForNextLevel[_level]);
            else fluidAmount = 1;

            // The shake fires only when the value is exactly 1, not above it.
            if (fluidAmount == 1) _comboMeterAnimator.SetTrigger("Shake");
            _comboMeterFluid.fillAmount = fluidAmount;
        }
        else
        {
            PlayFx(_fxFail);
            _comboImage.Hide(false);

            // Existing books are told to fail and the list is replaced, so the next book starts
            // again at floor height.
            for (int j = 0; j < _comboBooks.Count; j++)
                _comboBooks[j].GetComponent<CTriviaBook>().Fail();
            _comboBooks = new List<GameObject>();

            _comboMeterAnimator.SetTrigger("Renew");
            _comboMeter.sprite = _comboMeterSprites[0];
            _comboMeterFluid.fillAmount = 0;
        }
        // Called here rather than in ChangeCombo, so the level check shares the feedback delay.
        CheckLevel();
    }

    /// <summary>
    /// Shows a level-up that CheckLevel has already counted: new number, sound, confetti, a cleared
    /// book stack and the meter sprite for the new level. Past the last meter sprite, the sprite
    /// and fill are left as they were.
    /// </summary>
    void LevelUpFeedback()
    {
        _levelText.GetComponent<Animator>().SetTrigger("level_up");
        _levelText.text = (_level + 1).ToString();
        PlayFx(_fxLevelUp);
        _partConfetti.Play();

        for (int i = 0; i < _comboBooks.Count; i++)
            _comboBooks[i].GetComponent<CTriviaBook>().Fail();
        _comboBooks = new List<GameObject>();

        _comboMeterAnimator.SetTrigger("Renew");
        if (_level < _comboMeterSprites.Length)
        {
            _comboMeter.sprite = _comboMeterSprites[_level];
            _comboMeterFluid.fillAmount = 0;
        }
    }

    /// <summary>
    /// The two menu methods swap the visible panel; spinning is allowed while the category selector
    /// is up and blocked while a question is.
    /// </summary>
    public void ShowQuestionPanel()
    {
        _currentMenu.Hide(false);
        _question.Show(false);
        _currentMenu = _question;

        SetCanSpin(false);
    }

    public void ShowCatSelect()
    {
        _currentMenu.Hide(false);
        _catSelect.Show(false);
        _currentMenu = _catSelect;

        SetCanSpin(true);
    }

    /// <summary>
    /// Takes the first random draw that is unused and differs in text from the last question, then
    /// marks it used. If no draw qualifies, the last draw is passed on without updating its flag or
    /// _lastQuestion; the null branch below runs only when the try count is zero or less.
    /// </summary>
    public void SetQuestion(int aCat)
    {
        PlayFx(_fxWheelSpin);

        CTriviaData.Question[] questions = _data.categories[aCat].questions;
        CTriviaData.Question question = null;

        for (int i = 0; i < _triesUntilGivingUpFindingQuestion; i++)
        {
            question = questions[UnityEngine.Random.Range(0, questions.Length)];
            if (!question.used && question.question != _lastQuestion)
            {
                _lastQuestion = question.question;
                question.used = true;
                break;
            }
        }

        if (question == null)
        {
            question = questions[UnityEngine.Random.Range(0, questions.Length)];
            _lastQuestion = question.question;
            question.used = true;
        }

        _questionPanel.CreateQuestion(question, _data.categories[aCat]);
    }

    /// <summary>
    /// Clears the used flag on every question in every category; ChangeCombo calls it on each wrong
    /// answer.
    /// </summary>
    public void ResetQuestions()
    {
        for (int i = 0; i < NumCategories(); i++)
        {
            CTriviaData.Question[] questions = _data.categories[i].questions;
            for (int j = 0; j < questions.Length; j++)
                questions[j].used = false;
        }
    }

    /// <summary>
    /// Writes the new record to SaveData and saves right away.
    /// </summary>
    void UpdateRecord()
    {
        _newRecordText.SetActive(true);
        _record = _combo;

        _recordText.text = _record.ToString();

        SaveData.Inst.SetTriviaRecord(_record);
        SaveData.Save();
    }
    
    void LoadRecord()
    {
        _newRecordText.SetActive(false);
        _record = SaveData.Inst.GetTriviaRecord();

        //If it hasn't been played yet, set min record
        if (_record == 0) _record = 3;

        _recordText.text = _record.ToString();
    }

    /// <summary>
    /// A single AudioSource is shared, so a new clip cuts off whichever one is playing.
    /// </summary>
    public void PlayFx(AudioClip fx)
    {
        audiosource.clip = fx;
        audiosource.Play();
    }

    //Confirm Go Back to Menu
    public void ConfirmGoBack()
    {
        // GoBack receives the player's choice, and only a true result leaves for the main menu.
        _confirmMenu.Show(_confirmMsg, GoBack, "Sí", "No", false);
    }

    public void GoBack(bool aVal)
    {
        if (aVal)
            GlobalValues.LoadMainMenu();
    }

    public bool GetCanSpin() { return _canSpin; }
    public void SetCanSpin(bool value) { _canSpin = value; }
}

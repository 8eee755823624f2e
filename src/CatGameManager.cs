/*
 * Runs a multiple-choice quiz inside the GameManager state flow. LoadDataCoroutine shuffles the
 * data's items, loads the first question, sets the maximum score to the question count and shows
 * the help screen; Update then moves Start to Playing. Each option reports to TryOption. A right
 * option is scored as full or retry depending on earlier wrong tries, input is blocked and
 * NextQuestion is scheduled. A wrong option is scored, remembered and disabled. After the last
 * question the state becomes EndGame.
 */
using System.Collections;
using System.Collections.Generic;
using CollectionExtensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Choose-the-option game: a wrong option is spent and the question stays until the right one is tried.
/// </summary>
public class CatGameManager : GameManager
{
    [SerializeField]
    private TextMeshProUGUI _questionText;                                      // Texto de la pregunta
    [SerializeField]
    private CatGameOption _optionPrefab;                                        // Botón de opción
    [SerializeField]
    private Transform _optionsRoot;                                             // Contenedor de opciones
    [SerializeField]
    private float _waitAfterRight = 1.5f;                                       // Espera antes de la siguiente pregunta

    private List<CCourse.GameItem> _questions = new List<CCourse.GameItem>();
    private List<CatGameOption> _options = new List<CatGameOption>();
    private int _current;
    /// <summary>
    /// True after a wrong option on the current question; it turns a later right answer into a
    /// retry score.
    /// </summary>
    private bool _tried;
    /// <summary>
    /// Set once the right option is picked, so clicks during the wait before the next question are
    /// ignored.
    /// </summary>
    private bool _blocked;
    private Coroutine _next;

    /// <summary>
    /// Set before base.Awake runs.
    /// </summary>
    public static CatGameManager Game { get; private set; }

    protected override void Awake()
    {
        Game = this;
        base.Awake();
    }

    protected override void ApiStart()
    {
        base.ApiStart();
        GameUI.Inst.SetUIGame(GetComponent<RectTransform>());
    }

    public override IEnumerator LoadDataCoroutine()
    {
        // A restart drops the wait for the next question.
        if (_next != null)
            StopCoroutine(_next);
        _questions.Clear();
        _questions.AddRange(_data.items);
        _questions.ShuffleInPlace();
        _current = 0;
        LoadQuestion();

        SetMaxScore(_questions.Count);
        yield return null;
        SetState(State.HelpScreen);
    }

    protected override void Update()
    {
        base.Update();
        if (_state == State.Start)
            SetState(State.Playing);
    }

    private void LoadQuestion()
    {
        // _current is 0 when called from LoadDataCoroutine and is checked against Count before the
        // call in NextQuestion.
        CCourse.GameItem tItem = _questions[_current];
        _questionText.text = tItem.text;

        foreach (CatGameOption tOption in _options)
            Destroy(tOption.gameObject);
        _options.Clear();

        // correct holds the right option numbered from 1.
        int tCorrect = tItem.correct != null && tItem.correct.Length > 0 ? tItem.correct[0] - 1 : 0;
        // Example: correct = [2] gives tCorrect 1, so the second option is the right one; a
        // missing or empty correct makes the first option right.
        for (int i = 0; i < tItem.options.Length; i++)
        {
            CatGameOption tOption = Instantiate(_optionPrefab, _optionsRoot, false);
            tOption.SetText(tItem.options[i], i == tCorrect);
            tOption.name = "Option " + (i + 1);
            _options.Add(tOption);
        }
        _tried = false;
        _blocked = false;
    }

    public void TryOption(CatGameOption aOption)
    {
        if (_state != State.Playing || _blocked)
            return;

        if (aOption.IsCorrect())
        {
            aOption.Correct();
            if (_tried)
                RegisterRetryAnswer();
            else
                RegisterRightAnswer();
            GameUI.Inst.feedbackSystem.ShowCorrectFeedback(true);
            _blocked = true;
            // The handle is kept so that LoadDataCoroutine can cancel the pending move on a
            // restart.
            _next = StartCoroutine(NextQuestion());
        }
        else
        {
            aOption.Wrong();
            RegisterWrongAnswer();
            GameUI.Inst.feedbackSystem.ShowCorrectFeedback(false);
            _tried = true;
            // The spent option can't be clicked again, so each wrong option is scored once.
            aOption.GetComponent<Button>().interactable = false;
        }
    }

    private IEnumerator NextQuestion()
    {
        yield return new WaitForSeconds(_waitAfterRight);
        _current++;
        if (_current < _questions.Count)
            LoadQuestion();
        else
            SetState(State.EndGame);
    }
}

/*
 * Runs a quiz in which the player judges each option of a question on its own as true or false.
 * LoadDataCoroutine turns the course items into shuffled questions, waits for every image
 * callback, then builds the first question. LoadOptions spawns one option and one numbered marker
 * per option in random order. SetCurrentOptionValue checks the verdict on the current option, and
 * ShowNextOption cycles to the next unanswered one. Once all options are answered, NextQuestion
 * shows the loading panel with input blocked, and Refresh builds the next question and hides the
 * panel.
 */
using CollectionExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using RhoTools.UI.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CMultipleChoice2Manager : GameManager {
    private const string OPTIONS = "options";
    private const string ANSWERS = "correct";

    [SerializeField]
    private Transform _optionsRoot;
    [SerializeField]
    private CMultipleChoiceOption _optionPref;
    [SerializeField]
    private TextMeshProUGUI[] _questionTexts;
    [SerializeField]
    private Image[] _images;
    [SerializeField]
    private CAnswerObj _answerPref;
    [SerializeField]
    private Transform _answersRoot;
    [SerializeField]
    private DoozyUI.UIElement _loadingPanel;
    /// <summary>
    /// _options and _answers are rebuilt for each question with the same length, and _answered
    /// holds the indices into _options that were judged correctly.
    /// </summary>
    private CMultipleChoiceOption[] _options;
    private CAnswerObj[] _answers;
    private List<int> _answered;
    private int _currentOption;
    private bool _blockAnswer;
    [SerializeField]
    private GameObject _margin;
    [SerializeField]
    private GameObject mobileContent;
    [SerializeField]
    private GameObject standaloneContent;

    private List<QuestionData> _questions;
    private int _currentQuestion;
    [SerializeField]
    private float _loadingTime = 0.5f;
    [SerializeField]
    private float _waitTimeAfterAnswer = 1.5f;

    public static CMultipleChoice2Manager Game
    {
        get;
        private set;
    }

    protected override void Awake()
    {
        Game = this;
        base.Awake();
        standaloneContent.SetActive(false);
        mobileContent.SetActive(true);
    }

    protected override void Update()
    {
        base.Update();
        switch (_state)
        {
        case (State.Start):
            SetState(State.Playing);
            break;
        }
    }

    public override IEnumerator LoadDataCoroutine()
    {
        int tLoaded = 0;

        var tNewList = new List<QuestionData>();

        // tMax sums the option counts because each option is scored on its own: questions with 4,
        // 3 and 5 options give a maximum score of 12.
        int tMax = 0;
        foreach (CCourse.GameItem tItem in _data.items) {
            QuestionData tData  = new QuestionData
            {
                question = tItem.text,
                options = tItem.options,
                answers = tItem.correct
            };
            // Images arrive through a callback, and tLoaded counts the callbacks so the loop below
            // can wait until every item's image has been delivered.
            GlobalValues.GetImage(tItem.image, (aSprite) => {
                tData.image = aSprite;
                tLoaded++;
            },false);

            tMax += tData.options.Length;
            tNewList.Add(tData);
        }

        _questions = new List<QuestionData>();

        int tLen = tNewList.Count;
        for (int i = 0; i < tLen; i++) {
            int tIndex = UnityEngine.Random.Range(0, tNewList.Count);
            _questions.Add(tNewList[tIndex]);
            tNewList.RemoveAt(tIndex);
        }

        // Yields one frame at a time until every image callback has fired; if one never fires,
        // this coroutine does not finish.
        while(tLoaded < _data.items.Length) {
            yield return null;
        }

        _currentQuestion = 0;

        LoadOptions();
        SetMaxScore(tMax);
        SetState(State.HelpScreen);
    }

    /// <summary>
    /// LoadOptions also resets _answered and clears _blockAnswer, so answering reopens as soon as
    /// the new question exists.
    /// </summary>
    private void LoadOptions() {
        QuestionData tData = _questions[_currentQuestion];

        foreach (TextMeshProUGUI t in _questionTexts) {
            t.text = tData.question;
        }
        if (tData.image != null) {
            foreach (Image t in _images) {
                t.gameObject.SetActive(true);
                t.sprite = tData.image;
            }
        }
        else {
            foreach (Image t in _images) {
                t.gameObject.SetActive(false);
            }
        }

        if (_options != null) {
            for (int i = 0; i < _options.Length; i++) {
                Destroy(_options[i].gameObject);
            }
        }

        if (_answers != null) {
            for (int i = 0; i < _answers.Length; i++) {
                Destroy(_answers[i].gameObject);
            }
        }

        _options = new CMultipleChoiceOption[tData.options.Length];
        _answers = new CAnswerObj[tData.options.Length];

        List<int> tRemaining = new List<int>();
        for (int i = 0; i < tData.options.Length; i++) {
            tRemaining.Add(i);
        }

        // Slot i gets marker number i + 1 and the option at a randomly drawn original index, so
        // on-screen order is shuffled while IsAnswer still checks that original index; with 3
        // options, drawing 2, 0, 1 puts original option 2 in slot 0.
        for (var i = 0; i < tData.options.Length; i++) {
            int tRandom = UnityEngine.Random.Range(0, tRemaining.Count);
            int tIndex = tRemaining[tRandom];
            tRemaining.RemoveAt(tRandom);

            var tAnswerObj = Instantiate(_answerPref, _answersRoot, false);
            tAnswerObj.SetNum(i + 1);
            tAnswerObj.Toggle(false);
            _answers[i] = tAnswerObj;

            var tNewOption = Instantiate(_optionPref, _optionsRoot, false);
            tNewOption.SetData(tData.options[tIndex], IsAnswer(tData.answers, tIndex));
            tNewOption.gameObject.name = "Option " + i;
            _options[i] = tNewOption;
        }

        // Only the first slot is shown at the start and later ones appear through ShowNextOption;
        // at least one option is required because _options[0] is read.
        _options[0].Show();
        _currentOption = 0;


        _answered = new List<int>();
        _blockAnswer = false;
    }

    public bool IsAnswer(int[] aAnswers, int aIndex) {
        for (int i = 0; i < aAnswers.Length; i++) {

            if (aAnswers[i] == aIndex) {
                return true;
            }
        }
        return false;
    }

    class QuestionData {
        public string question;
        public string[] options;
        public int[] answers;
        public Sprite image;
    }

    public void NextQuestion() {
        _currentQuestion++;

        if (_currentQuestion < _questions.Count) {
            // Answers stay blocked behind the panel until LoadOptions builds the next question.
            _blockAnswer = true;
            _loadingPanel.gameObject.SetActive(true);
            _loadingPanel.Show(false);

        }
        else {
            SetState(State.EndGame);
        }
    }

    public void Refresh() {
        LoadOptions();
        GlobalValues.ExecuteAfterTime(() => {
            _loadingPanel.Hide(false);
        }, _loadingTime);
    }

    public void ShowSelected(int aSelected) {
        for (int i = 0; i < aSelected; i++) {
            _answers[i].SetSelected(false);
        }
        _answers[aSelected].SetSelected(true);

        for (int i = aSelected + 1; i < _answers.Length; i++) {
            _answers[i].SetSelected(false);
        }
    }

    public void SetCurrentOptionValue(bool aValue) {
        if (_blockAnswer) {
            return;
        }

        // _blockAnswer is tested when the call is made, before the deferred callback runs.
        GlobalValues.ExecuteNextFrame(() => {
            var tCurOption = _options[_currentOption];
            // A verdict is right when it equals the option's IsCorrect value, so answering true on
            // a correct option and false on a wrong one both count.
            if (tCurOption.IsCorrect() == aValue) {
                GameUI.Inst.feedbackSystem.ShowCorrectFeedback(true);
                if (tCurOption.IsRetry())
                {
                    RegisterRetryAnswer();
                }
                else
                {
                    RegisterRightAnswer();
                }
                _answered.Add(_currentOption);
                if (!ShowNextOption()) {
                    _blockAnswer = true;
                    NextQuestion();
                }
                tCurOption.Hide();
            }
            else {
                GameUI.Inst.feedbackSystem.ShowCorrectFeedback(false);
                // A wrong verdict marks the option for retry and leaves it unanswered, so cycling
                // through ShowNextOption brings it back later.
                tCurOption.SetRetry();
                ShowNextOption();
            }
        }, 1);

    }

    /// <summary>
    /// Scans forward from the current option, wrapping past the end, and makes the first unanswered
    /// index current; the current one itself is never picked. With 4 options, current 2 and
    /// answered {3}, index 3 is skipped and 4 wraps to 0, which becomes current and is shown. Show
    /// is only called while two or more options stay unanswered. It returns false, changing
    /// nothing, when all the others are answered.
    /// </summary>
    public bool ShowNextOption() {
        for (int t = 1; t < _options.Length; t++) {
            int Index = _currentOption + t;
            if (Index >= _options.Length) {
                Index -= _options.Length;
            }

            if (!_answered.Contains(Index))
            {
                if (_answered.Count + 1 < _options.Length) {
                    _options[Index].Show();
                }
                _currentOption = Index;

                return true;
            }
        } 
        return false;
    }

    public void SkipOption() {
        ShowNextOption();
    }
}

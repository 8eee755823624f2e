/*
 * Shows one trivia question with its answer buttons and reports the player's choice.
 * CreateQuestion fills the panel from a question and its category, reusing a growing pool of
 * option instances, and stores the category name. Select locks every button, reports the result
 * and that category to CTriviaManager, shows feedback, and after _timeAfterChoice returns to
 * category selection. The static Inst points at the instance that ran Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CQuestionPanel : MonoBehaviour
{
    [SerializeField] float _timeAfterChoice = 2f;

    [SerializeField] private TextMeshProUGUI _questionText;
    [SerializeField] private CTriviaOption _optionPrefab;
    [SerializeField] private Transform _optionsRoot;

    [SerializeField] private Image _questionImage;
    [SerializeField] private Image _questionWatermark;

    private string _category;

    /// <summary>
    /// Pool that only grows. Instances beyond the current question's option count are deactivated
    /// rather than destroyed.
    /// </summary>
    private List<CTriviaOption> _options;

    public static CQuestionPanel Inst {get; private set;}
    private void Awake() {
        Inst = this;
    }

    public void Select(bool aCorrect)
    {
        for (int i = 0; i < _options.Count; i++)
        {
            _options[i].GetComponentInChildren<Button>().interactable = false;
        }
        // Only a correct answer passes the category stored by CreateQuestion; a wrong one passes
        // null.
        if (aCorrect)
        {
            CTriviaManager.Inst.ChangeCombo(true, _category);
        }
        else
            CTriviaManager.Inst.ChangeCombo(false, null);

        CTriviaManager.Inst.Feedback.ShowCorrectFeedback(aCorrect);
        GlobalValues.ExecuteAfterTime(() => { CTriviaManager.Inst.ShowCatSelect(); }, _timeAfterChoice);
    }

    public void CreateQuestion(CTriviaData.Question aQuestion, CTriviaData.Category aCat)
    {
        _questionImage.sprite = aCat.questionSprite;
        _questionWatermark.sprite = aCat.watermarkSprite;
        
        // The pool is created on the first question and topped up to the option count, e.g. a pool
        // of 3 and a question with 4 options adds one instance.
        if (_options == null)
            _options = new List<CTriviaOption>();
        for (int i = _options.Count; i < aQuestion.options.Length; i++)
        {
            _options.Add(Instantiate(_optionPrefab, _optionsRoot, false));
        }

        // Buttons disabled by the previous Select are re-enabled here, including pooled ones about
        // to be hidden.
        for (int i = 0; i < _options.Count; i++)
        {
            _options[i].GetComponentInChildren<Button>().interactable = true;
        }

        // Only the first option in the data is passed true to SetOption, so options[0] must be the
        // answer and at least one option must exist. Each option gets a random sibling index so
        // the on-screen order is shuffled.
        CTriviaOption tOpt = _options[0];
        tOpt.gameObject.SetActive(true);
        tOpt.SetOption(aQuestion.options[0], true);
        tOpt.transform.SetSiblingIndex(Random.Range(0, aQuestion.options.Length));
        for (int i = 1; i < aQuestion.options.Length; i++)
        {
            tOpt = _options[i];
            tOpt.gameObject.SetActive(true);
            tOpt.SetOption(aQuestion.options[i], false);
            tOpt.transform.SetSiblingIndex(Random.Range(0, aQuestion.options.Length));
        }
        for (int i = aQuestion.options.Length; i < _options.Count; i++)
        {
            _options[i].gameObject.SetActive(false);
        }

        // Stored so Select can report which category was answered correctly.
        _category = aCat.name;
        _questionText.text = aQuestion.question;

    }
}

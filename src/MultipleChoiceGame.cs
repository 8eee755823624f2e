/*
 * Runs a scanning quiz: a highlight steps through four answer options every _choiceTime seconds,
 * and a single OnClick picks whichever option is lit. Items are shuffled at load. A wrong pick
 * sends the item to the back of the queue marked as tried, so it is asked again and a later right
 * pick scores as a retry. The game ends when the queue is empty after a pick.
 */
using CollectionExtensions;
using System.Collections;
using System.Collections.Generic;
using RhoTools.Audio;
using RhoTools.UI.Common;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using RhoTools.UI;

public class MultipleChoiceGame : GameManager {
    [SerializeField]
    private AudioEvent _onClickAudio;

    public TextMeshProUGUI Text;
    private ItemData currentItem;
    public ItemData[] Data;
    public MultipleChoiceOption[] Options;
    [SerializeField]
    private Color _highlightColor = Color.white;
    [SerializeField]
    private Color _rightColor = Color.green;
    [SerializeField]
    private Color _wrongColor = Color.red;
    [SerializeField]
    private float _choiceTime = 0.4f;
    private List<ItemData> availableItems = new List<ItemData>();
    private int currentChoice;
    private bool choiceSelected;
    private int correctChoices;
    private int totalChoices;

    public override IEnumerator LoadDataCoroutine()
    {
        //import data
        Data = new MultipleChoiceGame.ItemData[_data.items.Length];
        for (int a = 0; a < Data.Length; a++)
        {
            CCourse.GameItem gameData = _data.items[a];
            // The first correct entry minus one becomes the zero-based index, so [3] becomes 2; an
            // empty list defaults to option 0.
            int correct = 0;
            if (gameData.correct.Length > 0)
            {
                correct = gameData.correct[0] - 1;
            }
            ItemData data = new ItemData
            {
                Text = gameData.text,
                Options = gameData.options,
                Correct = correct,
                tried = false
            };
            Data[a] = data;
        }

        availableItems.Clear();
        availableItems.AddRange(Data);
        availableItems.ShuffleInPlace();

        StartCoroutine(StartGame());

        // The maximum score equals the number of items; requeued items do not raise it.
        totalChoices = availableItems.Count;
        SetMaxScore(totalChoices);
        correctChoices = 0;

        yield break;
    }

    IEnumerator StartGame()
    {
        yield return new WaitForSeconds(0.1f);
        SetState(State.HelpScreen);
    }

    IEnumerator initGame()
    {
        currentItem = availableItems[0];
        availableItems.RemoveAt(0);

        Text.text = currentItem.Text;

        // Exactly four option slots are filled, so each item needs at least four options.
        for (int i = 0; i < 4; i++) {
            Options[i].Text = currentItem.Options[i];
        }

        choiceSelected = false;
        // currentChoice is not reset between items, so the highlight resumes where the last item
        // stopped; from the initial 0 the first lit option is 1. Each step restores the previously
        // lit option, which also clears the right or wrong color left from the last pick.
        while (!choiceSelected)
        {
            int lastChoice = currentChoice;
            currentChoice = (currentChoice + 1) % 4;

            Options[lastChoice].Restore();
            Options[currentChoice].Highlight(_highlightColor);
            yield return new WaitForSeconds(_choiceTime);
        }
        // A pick is only noticed after the current wait, so its color stays up until then; a wrong
        // pick has already requeued the item, so the queue is not empty.
        if (availableItems.Count == 0)
        {
            SetState(State.EndGame);
        }
        else
        {
            StartCoroutine(initGame());
        }
    }

    protected override void SetState(State aState)
    {
        base.SetState(aState);
        switch (_state)
        {
            case State.EndGame:
                break;
        }
    }

    protected override void Update()
    {
        base.Update();
        switch (_state)
        {
            // Moving from Start to Playing in the same step makes initGame start only once.
            case State.Start:
                SetState(State.Playing);
                StartCoroutine(initGame());
                break;
        }
    }

    public void OnClick()
    {
        // Only one pick per item counts; further clicks are ignored until initGame clears
        // choiceSelected for the next item.
        if (choiceSelected)
        {
            return;
        }
        AudioManager.PlayFX(_onClickAudio, false);
        choiceSelected = true;
        if (currentChoice == currentItem.Correct)
        { 
            Options[currentChoice].Highlight(_rightColor);
            correctChoices++;
            if (currentItem.tried)
            {
                RegisterRetryAnswer();
            }
            else
            {
                RegisterRightAnswer();
            }
            GameUI.Inst.feedbackSystem.ShowCorrectFeedback(true);
        }
        else
        {
            Options[currentChoice].Highlight(_wrongColor);
            GameUI.Inst.feedbackSystem.ShowCorrectFeedback(false);
            availableItems.Add(currentItem);
            currentItem.tried = true;
            RegisterWrongAnswer();
        }
    }

    public class ItemData
    {
        public string Text;
        public string[] Options;
        public int Correct;
        public bool tried;
    }

}

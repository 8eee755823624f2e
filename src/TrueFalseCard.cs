/*
 * Drives one true-or-false card. It shows through CardObject, passes per-frame input to its swipe
 * controller once shown, and turns each swipe into an answer for the game manager. After a wrong
 * answer the card moves to the bottom position, is restored and hides, but shows again if it was
 * deselected during the slide-off.
 */
using TMPro;
using UnityEngine;

public class TrueFalseCard : MonoBehaviour
{
    [SerializeField]
    TextMeshPro _text;
    [SerializeField]
    SpriteRenderer _image;

    LateralSwipeController _controller;

    bool _value;
    bool _selected;
    bool _answeredRight;

    bool _tried;

    //Slide
    CardObject _cardObj;
    enum State { Showing, Idle, Hidden }
    State _state;
    float _timeState;

    private void Awake()
    {
        _controller = GetComponent<LateralSwipeController>();
        _controller.SetOnSelect(OnSelect);
        _controller.SetOnLeave(OnLeave);
        _cardObj = GetComponent<CardObject>();
    }

    public void SetData(string aText, Sprite aImage, bool aValue)
    {
        _selected = false;
        _tried = false;

        _image.sprite = aImage;

        _text.text = aText;
        _value = aValue;

        // The right-side text goes on the true label and the left-side text on the false label.
        _controller.SetTrueFalseText(TrueFalseManager.Game.GetRightText(), TrueFalseManager.Game.GetLeftText());
    }

    void SetState(State aState)
    {
        _state = aState;
        _timeState = 0;

        if (_state == State.Idle)
        {
            // Each arrival at Idle takes the card's current pose as the swipe rest pose.
            _controller.SetStartData();
        }
        else if(_state == State.Showing)
        {
            _cardObj.Show(true, null);
        }
        else if(_state == State.Hidden)
        {
            _cardObj.Hide(false, null);
        }
    }

    public void ApiUpdate()
    {
        if (_state == State.Idle)
        {
            _controller.ApiUpdate();
        }
        else if(_state == State.Showing)
        {
            // Input is accepted only after CardObject reports that the card is fully shown.
            if (_cardObj.IsShown())
            {
                SetState(State.Idle);
                return;
            }
        }
        else if(_state == State.Hidden)
        {
        }

        _timeState += Time.deltaTime;
    }

    public void Show()
    {
        SetState(State.Showing);
    }

    public void Hide()
    {
        SetState(State.Hidden);
    }

    private void OnSelect(bool aState)
    {
        _selected = true;
        // The swipe counts as right when its side equals the card's value; _tried tells the
        // manager whether this card was answered before.
        _answeredRight = _value == aState;
        TrueFalseManager.Game.CardSelected(_answeredRight, _tried);
        _tried = true;
    }

    private void OnLeave()
    {
        // After a right answer the card is left wherever it slid to.
        if (!_answeredRight)
        {
            transform.position = TrueFalseManager.Game.BottomPosition();
            _controller.Restart();
            Hide();

            // True only if Deselect ran between the answer and the end of the slide-off; Show then
            // replaces the Hidden state at once.
            if (!_selected)
            {
                Show();
            }

            _selected = false;
        }
    }

    public bool IsSelected()
    {
        return _selected;
    }

    public void Deselect()
    {
        _selected = false;
    }

    public void SetInteractable(bool aState)
    {
        _controller.SetInteractable(aState);
    }
}

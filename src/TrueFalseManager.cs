using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// True or false game: the top card is swiped right (true) or left (false); a wrong card goes to the bottom of the pile.
/// </summary>
public class TrueFalseManager : GameManager
{
    [SerializeField]
    private TrueFalseCard _cardPrefab;                                          // Carta de afirmación
    [SerializeField]
    private Transform _deck;                                                    // Posición del mazo
    [SerializeField]
    private Vector3 _cardOffset = new Vector3(0, 0, 0.1f);                      // Separación entre cartas del mazo
    [SerializeField]
    private string _rightText = "Verdadero";                                    // Texto del lado derecho (verdadero)
    [SerializeField]
    private string _leftText = "Falso";                                         // Texto del lado izquierdo (falso)
    [SerializeField]
    private float _endWait = 1f;                                                // Espera tras la última carta

    private List<TrueFalseCard> _cards = new List<TrueFalseCard>();             // Todas las cartas
    private List<TrueFalseCard> _queue = new List<TrueFalseCard>();             // Cartas por responder, la primera arriba
    private TrueFalseCard _current;
    private int _bottom;

    public static TrueFalseManager Game { get; private set; }

    protected override void Awake()
    {
        Game = this;
        base.Awake();
    }

    public override IEnumerator LoadDataCoroutine()
    {
        foreach (TrueFalseCard tCard in _cards)
            Destroy(tCard.gameObject);
        _cards.Clear();
        _queue.Clear();
        _current = null;

        for (int i = 0; i < _data.items.Length; i++)
        {
            CCourse.GameItem tItem = _data.items[i];
            TrueFalseCard tCard = Instantiate(_cardPrefab, _deck.position + _cardOffset * i, Quaternion.identity, _deck);
            tCard.name = "Card " + (i + 1);
            Sprite tSprite = null;
            yield return GlobalValues.GetImage(tItem.image, (aSprite) => tSprite = aSprite);
            tCard.SetData(tItem.text, tSprite, tItem.value);
            tCard.Hide();
            _cards.Add(tCard);
        }
        _queue.AddRange(_cards);
        // Wrong cards go behind every card placed so far.
        _bottom = _cards.Count;

        SetMaxScore(_cards.Count);
        SetState(State.HelpScreen);
    }

    protected override void Update()
    {
        base.Update();
        switch (_state)
        {
            case State.Start:
                SetState(State.Playing);
                break;
            case State.Playing:
                // A wrong card is still selected until it has left; only then can it be shown again.
                if (_current == null && _queue.Count > 0 && !_queue[0].IsSelected())
                {
                    _current = _queue[0];
                    _current.Show();
                }
                // Cards have no Update of their own.
                foreach (TrueFalseCard tCard in _cards)
                    tCard.ApiUpdate();
                break;
        }
    }

    protected override void SetState(State aState)
    {
        base.SetState(aState);
        foreach (TrueFalseCard tCard in _cards)
            tCard.SetInteractable(_state == State.Playing);
    }

    public string GetRightText()
    {
        return _rightText;
    }

    public string GetLeftText()
    {
        return _leftText;
    }

    public void CardSelected(bool aCorrect, bool aTried)
    {
        _queue.Remove(_current);
        if (aCorrect)
        {
            if (aTried)
                RegisterRetryAnswer();
            else
                RegisterRightAnswer();
        }
        else
        {
            RegisterWrongAnswer();
            _queue.Add(_current);
        }
        GameUI.Inst.feedbackSystem.ShowCorrectFeedback(aCorrect);
        _current = null;
        if (_queue.Count == 0)
            StartCoroutine(EndAfterWait());
    }

    // Lets the last card fly off first.
    private IEnumerator EndAfterWait()
    {
        yield return new WaitForSeconds(_endWait);
        SetState(State.EndGame);
    }

    public Vector3 BottomPosition()
    {
        return _deck.position + _cardOffset * _bottom++;
    }
}

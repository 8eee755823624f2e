/*
 * Runs a memory game. Loading builds one CardData per picture item, up to half the slot count, and
 * adds it to the deck twice so both cards of a pair share one object. It then shuffles the deck
 * and puts one card in each slot. While playing, a touch flips the first hidden card under the
 * pointer. The second flip starts Compare, which waits and then checks the two cards by that
 * shared reference. Matches stay up; mismatches turn back and mark both pictures as tried. Touches
 * are ignored from the second flip until Compare clears both picks.
 */
using System.Collections;
using System.Collections.Generic;
using CollectionExtensions;
using UnityEngine;

/// <summary>
/// Memory game: every picture is on two face-down cards; two turned cards stay up when they match, else turn back.
/// </summary>
public class MemoryManager : GameManager
{
    // What a card shows; both cards of a pair share the same data.
    public class CardData
    {
        /// <summary>
        /// Filled by the image loader's callback during loading, after the object has already been
        /// added to the deck twice.
        /// </summary>
        public Sprite image;
    }

    [SerializeField]
    private MemoryCard _cardPrefab;                                             // Carta
    [SerializeField]
    private Transform[] _slots;                                                 // Lugares de las cartas en la mesa
    [SerializeField]
    private float _showTime = 1f;                                               // Tiempo que se ven las dos cartas

    private List<MemoryCard> _cards = new List<MemoryCard>();
    /// <summary>
    /// Holds the data of both cards of every failed comparison, so a later match of either picture
    /// scores as a retry; failing A against B, then matching A's pair, registers a retry.
    /// </summary>
    private HashSet<CardData> _tried = new HashSet<CardData>();                 // Pares que ya fallaron
    /// <summary>
    /// The first card flipped in the current turn; null until a hidden card is touched.
    /// </summary>
    private MemoryCard _first;
    /// <summary>
    /// Non-null from the second flip until Compare ends, and Update takes no touch while it is set.
    /// </summary>
    private MemoryCard _second;
    private int _pairs;
    private int _matched;
    /// <summary>
    /// Kept so a reload can stop a comparison still waiting on its timer.
    /// </summary>
    private Coroutine _compare;

    public static MemoryManager Game { get; private set; }

    protected override void Awake()
    {
        Game = this;
        base.Awake();
    }

    public override IEnumerator LoadDataCoroutine()
    {
        // A restart drops the pair being compared.
        if (_compare != null)
            StopCoroutine(_compare);
        foreach (MemoryCard tCard in _cards)
            Destroy(tCard.gameObject);
        _cards.Clear();
        _tried.Clear();
        _first = _second = null;

        // As many pairs as the table has room for.
        _pairs = Mathf.Min(_data.items.Length, _slots.Length / 2);
        List<CardData> tDeck = new List<CardData>();
        for (int i = 0; i < _pairs; i++)
        {
            CardData tData = new CardData();
            // The loop waits for each image before the next; the callback writes into the object
            // that both copies below share.
            yield return GlobalValues.GetImage(_data.items[i].image, (aSprite) => tData.image = aSprite);
            tDeck.Add(tData);
            // The same reference twice: Compare treats two cards as a pair only when their data is
            // this very object.
            tDeck.Add(tData);
        }
        tDeck.ShuffleInPlace();

        for (int i = 0; i < tDeck.Count; i++)
        {
            MemoryCard tCard = Instantiate(_cardPrefab);
            tCard.name = "Card " + (i + 1);
            tCard.SetData(tDeck[i]);
            // The deck holds 2 × _pairs cards, never more than the slot count, so the index stays
            // in range.
            tCard.Init(_slots[i]);
            _cards.Add(tCard);
        }
        _matched = 0;

        SetMaxScore(_pairs);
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
                // Input is blocked while two cards are face up, so a third card cannot be flipped
                // during the show time.
                if (_second == null && CTouchInputControl.GetOneTouchDown())
                    Touch(Camera.main.ScreenToWorldPoint(CTouchInputControl.GetOneTouchPos()));
                break;
        }
    }

    private void Touch(Vector2 aPoint)
    {
        foreach (MemoryCard tCard in _cards)
        {
            if (tCard.IsHidden() && tCard.CursorInCard(aPoint))
            {
                tCard.Flip(true);
                if (_first == null)
                {
                    _first = tCard;
                }
                else
                {
                    _second = tCard;
                    _compare = StartCoroutine(Compare());
                }
                // One touch flips at most one card, even if cards overlap at the point.
                return;
            }
        }
    }

    private IEnumerator Compare()
    {
        // Leaves both cards visible for _showTime seconds before they are judged.
        yield return new WaitForSeconds(_showTime);
        CardData tData = _first.GetData();
        if (tData == _second.GetData())
        {
            _first.SetMatch(true);
            _second.SetMatch(true);
            if (_tried.Contains(tData))
                RegisterRetryAnswer();
            else
                RegisterRightAnswer();
            GameUI.Inst.feedbackSystem.ShowCorrectFeedback(true);
            _matched++;
        }
        else
        {
            RegisterWrongAnswer();
            GameUI.Inst.feedbackSystem.ShowCorrectFeedback(false);
            // Both pictures are recorded; the set ignores a picture that failed before.
            _tried.Add(tData);
            _tried.Add(_second.GetData());
            _first.Flip(false);
            _second.Flip(false);
        }
        // Cleared on either outcome, which lets Update take touches again.
        _first = _second = null;
        // The game ends only when every pair on the table has been matched.
        if (_matched == _pairs)
            SetState(State.EndGame);
    }
}

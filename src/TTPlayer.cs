/*
 * Holds one side's hand of cards and plays its turns. CreateCards instantiates each card inside
 * its own hand holder, taking data from a deck of ids or the game's random pool, and registers it
 * with DragAndDrop. On Resume a human side gets its hand cards draggable again, while a bot side
 * runs Play. Play scores card and empty-slot pairs, tweens the best card onto its slot and hands
 * it to TTGame.PlaceCard. randomDrags holds the bot's unplayed cards in shuffled order and is
 * refilled by Restart.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Edu;
using UnityEngine;
using CollectionExtensions;

public class TTPlayer : MonoBehaviour
{
    public int playerNum;
    public Color Color;

    public TextMeshProUGUI TurnText;
    public string PlayerName;
    public TextMeshProUGUI PlayerNameText;

    public GameObject CardPanel;

    private List<Drag> drags = new List<Drag>();
    private bool bot;

    /// <summary>
    /// Shuffled copy of drags from which the bot removes each card it plays; Restart rebuilds it
    /// from all drags.
    /// </summary>
    private List<Drag> randomDrags;

    public void CreateCards(TTGame game, int[] deck = null, bool bot = false)
    {
        this.bot = bot;

        DragAndDrop dnd = game.GetComponent<DragAndDrop>();

        // With a deck, only its positive entries are counted; deck {3,0,7,0,2} gives 3 cards.
        // Without a deck, handSize cards are drawn from the pool.
        int cardAmount = deck?.Count(c => (c > 0)) ?? game.handSize;
        for (int i = 0; i < cardAmount; i++)
        {
            var drag = Instantiate(game.CardPrefab);
            var dragComp = drag.GetComponent<Drag>();

            drags.Add(dragComp);

            var card = drag.GetComponent<TTCard>();

            var holder = Instantiate(game.DeckHolderPrefab);
            var holderDrop = holder.GetComponent<Drop>();

            card.OriginalHolder = holderDrop;
            // Deck hands look cards up by id, while deck-less hands draw random cards from the
            // game's pool.
            var data = deck != null ? game.CardById(deck[i]) : game.PopCard();

            card.SetData(data, false);
            card.Convert(this, false);

            holder.transform.SetParent(CardPanel.transform, false);

            // The holder becomes the card's home drop, and the card's rect is stretched to fill
            // the holder exactly.
            holderDrop.SetDrag(dragComp);

            var rectTransform = drag.transform as RectTransform;
            rectTransform.SetParent(holder.transform, false);
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;

            dnd.AddDrag(dragComp);

            // Bot cards start hidden; Play reveals each one as it is placed.
            if (bot)
            {
                card.Hide(false);
            }
        }

        randomDrags = new List<Drag>(drags.Shuffle());

        PlayerNameText.text = PlayerName;
    }

    /// <summary>
    /// Every card is given back to this side and returned to its original holder. Bot cards are
    /// hidden again and human cards are revealed.
    /// </summary>
    public void Restart()
    {
        randomDrags = new List<Drag>(drags.Shuffle());

        foreach (var d in drags)
        {
            var card = d.GetComponent<TTCard>();
            card.Convert(this, false);
            card.OriginalHolder.SetDrag(d);

            if (bot)
            {
                card.Hide(false);
            }
            else
            {
                card.Reveal();
            }
        }
    }

    /// <summary>
    /// Positive when this card beats the opposing neighbour on that side, e.g. 7 against 4 gives 3.
    /// It is zero or negative when it doesn't, and 0 when there is no opposing card there.
    /// </summary>
    private int GetSideDifference(BoardSlot slot, TTCard card, int side)
    {
        //Get the adyacent slot and card, if exist:
        var adyacentSlot = slot.Adyacent[side];

        if (!adyacentSlot)
        {
            return 0;
        }

        var adyacent = adyacentSlot.Card;

        if (!adyacent)
        {
            return 0;
        }

        //No convertir si es del mismo player:
        if (adyacent.Owner == this)
        {
            return 0;
        }

        int opposite = (side + 2) % 4;

        //Convert if greater:
        return card.Get() - adyacent.Get();
    }

    private struct Move
    {
        public BoardSlot slot;
        public TTCard card;

        public float score;
    }

    /// <summary>
    /// Each beaten side adds 4 / difference, so narrow wins weigh more: a margin of 1 adds 4 and a
    /// margin of 4 adds 1. Every beaten side after the first also adds 4. Margins of 2 and 1 score
    /// 2 + (4 + 4) = 10, and a move that beats nothing scores 0.
    /// </summary>
    private Move EvaluateMove(BoardSlot slot, TTCard card)
    {
        Move move = new Move()
        {
            slot = slot,
                card = card
        };

        bool none = true;

        for (int i = 0; i < 4; i++)
        {
            //Get the adyacent slot and card, if exist:
            var difference = GetSideDifference(slot, card, i);

            if (difference > 0)
            {
                move.score += 4f / difference;

                if (!none)
                {
                    move.score += 4;
                }

                none = false;
            }
        }

        return move;
    }

    public TTGame Game;

    private IEnumerator<WaitForSeconds> Play()
    {
        // A random 1.5–3 second pause before the bot moves; if the game was paused meanwhile, the
        // turn is skipped.
        yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 3));

        if (!Game.IsPaused)
        {
            var bestMoves = new List<Move>();

            foreach (var card in randomDrags)
            {
                var cardComp = card.GetComponent<TTCard>();

                // At max level 1 the bot aims for slot 1 (slot 0 if it is not a bot) and falls
                // back to the first empty slot when that is occupied.
                if(GlobalValues.maxGameLevel == 1)
                {
                    BoardSlot boardSlot;

                    //Desde aca verificar si el primer espacio del juego está ocupado o no  
                    if (!bot)
                    {
                        boardSlot = Game.boardSlots[0];
                    }
                    else
                    {
                        boardSlot = Game.boardSlots[1];
                    }

                    if(boardSlot.Card == null)
                    {
                        bestMoves.Add(EvaluateMove(boardSlot, cardComp));
                    }
                    else
                    {
                        // Falls back to the first empty slot in board order.
                        boardSlot = Game.boardSlots.Find(aSlot => aSlot.Card == null);
                        bestMoves.Add(EvaluateMove(boardSlot, cardComp));
                    }
                    //Hasta aca
                }
                else
                {
                    // Outside that mode every card is paired with every empty slot.
                    foreach (var boardSlot in Game.boardSlots)
                    {
                        if (boardSlot.Card != null)
                        {
                            continue;
                        }

                        bestMoves.Add(EvaluateMove(boardSlot, cardComp));
                    }
                }
                
            }

            // Sorting ascending puts the highest score last. Ties fall in no fixed order, and the
            // shuffled card order varies the candidates.
            bestMoves.Sort((a, b) => a.score.CompareTo(b.score));

            var move = bestMoves.Last();

            var dragMove = move.card.GetComponent<Drag>();
            // Removed so the card is not considered again on later turns.
            randomDrags.Remove(dragMove);

            AnimateCardToDestination(move);

            move.card.Reveal();
        }
    }

    /// <summary>
    /// The slot's drop takes the card before PlaceCard evaluates it, matching how a human drop
    /// leaves the card in the slot.
    /// </summary>
    private void MoveCardToSlotComplete(Move move)
    {
        move.slot.GetComponent<Drop>().SetDrag(move.card.GetComponent<Drag>());
        Game.PlaceCard(move.slot, move.card);
    }

    /// <summary>
    /// Tweens the card to the slot over 0.2 seconds. On completion iTween sends the message named
    /// in oncomplete to this object with the move, so that string must match
    /// MoveCardToSlotComplete.
    /// </summary>
    private void AnimateCardToDestination(Move move)
    {
        var args = new Hashtable();

        args["position"] = move.slot.transform.position;

        args["time"] = 0.2;

        args["easetype"] = iTween.EaseType.easeInOutQuad;
        args["oncomplete"] = "MoveCardToSlotComplete";
        args["oncompletetarget"] = gameObject;
        args["oncompleteparams"] = move;

        iTween.MoveTo(move.card.gameObject, args);
    }

    public void Resume()
    {
        if (!bot)
        {
            foreach (var drag in drags)
            {
                Drop drop = drag.LastDrop;
                
                // Cards currently sitting in a board slot stay locked; all others, in hand
                // holders, become draggable again.
                if ((drop) && (drop.CurrentDrag == drag) && (drop.GetComponent<BoardSlot>()))
                {
                    continue;
                }
                drag.enabled = true;
            }
        }
        else
        {
            // The bot plays by coroutine instead of enabling drags.
            StartCoroutine(Play());
        }

        TurnText.text = "Tu Turno";
    }

    public void Pause()
    {
        TurnText.text = " ";
        // All of this side's cards are locked, whether human or bot.
        foreach (var drag in drags)
        {
            drag.enabled = false;
        }
    }
}

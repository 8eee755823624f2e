/*
 * Runs a match of a card-placing game between the human hand Deck1 and a boss-controlled hand
 * Deck2 on a grid of board slots. Start builds the card pool, both hands and the slot adjacency
 * over several frames, hooks the DragAndDrop events and picks a random first player. Each drop on
 * a slot goes through PlaceCard, which flips weaker adjacent opposing cards and counts placements.
 * Once every slot is filled, it either scores a round and clears the board or schedules End.
 * currentPlayer decides which hand is resumed and which is paused, and End settles the result and
 * may unlock the next boss in the save data.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using DoozyUI;
using Edu;
using UnityEngine;
using UnityEngine.UI;
using CollectionExtensions;

public class TTGame : MonoBehaviour
{
    // Values seen in the editor
    [SerializeField] public int handSize = 5;

    [SerializeField] public CardData CardData;
    [SerializeField] private ConfirmMenu _confirmMenu;

    [SerializeField] [TextArea]
    private string _confirmCloseText = "Estás seguro de que deseas salir";

    [SerializeField] private string _confirmYesText = "Sí";
    [SerializeField] private string _confirmNoText = "No";

    //Set this values to 1 if you want to finish the match after the first victory
    [SerializeField] private int _victoriesToEnd = 1;
    /// <summary>
    /// Checked only when _victoriesToEnd is not 1; the match ends once a full board is reached in
    /// this round, whatever the points.
    /// </summary>
    [SerializeField] private int _roundsToEnd = 5;
    [SerializeField] private float _afterTurnDelay = 1;
    [SerializeField] private float _endGameDelay = 1;

    // When a player places a card, all cards in the field are evaluated.
    // If this is set to false, only the card just placed is evaluated.
    [SerializeField] private bool _evaluateAllWhenPlacing;

    public GameObject CardPrefab;
    public GameObject DeckHolderPrefab;
    public GameObject BoardSlotPrefab;
    public GameObject Board;

    public TTEndGame EndGame;

    public BossData BossData;
    public Image BossAvatar;
    public TextMeshProUGUI BossName;

    public UIElement YourTurn;

    /// <summary>
    /// Indexed like points, so SetScores needs at most two entries.
    /// </summary>
    public TextMeshProUGUI[] Scores;

    public TTPlayer Deck1;
    public TTPlayer Deck2;

    /// <summary>
    /// CreateBoard treats this list as a row-major grid three slots wide.
    /// </summary>
    public List<BoardSlot> boardSlots = new List<BoardSlot>();
    private List<TTPlayer> players = new List<TTPlayer>();

    private DragAndDrop dnd;
    public bool IsPaused { get; set; }

    public static TTGame Inst { get; private set; }

    private void Awake()
    {
        Inst = this;
    }

    public CardData.CardType GetType(int aType)
    {
        return CardData.types[aType];
    }

    public Sprite GetPointImage(int aPlayer)
    {
        // Player 0 gets pointImage1 and any other number gets pointImage2.
        return aPlayer == 0 ? CardData.pointImage1 : CardData.pointImage2;
    }

    private List<CardData.Card> _cards;

    /// <summary>
    /// Draws without replacement from the copy of the pool built in Start. Once the pool is
    /// exhausted it returns null.
    /// </summary>
    public CardData.Card PopCard()
    {
        if (_cards.Count > 0)
        {
            int randIndex = UnityEngine.Random.Range(0, _cards.Count);
            CardData.Card card = _cards[randIndex];
            _cards.RemoveAt(randIndex);

            return card;
        }

        return null;
    }

    public CardData.Card CardById(int id)
    {
        return CardData.CardById(id);
    }

    /// <summary>
    /// Setup is spread over frames with yield return null. The pool must be filled before any hand
    /// is built without a deck, points must exist before SetScores, and players must hold both
    /// hands before SetPlayers indexes them.
    /// </summary>
    private IEnumerator Start()
    {
        _cards = new List<CardData.Card>();
        for (int i = 0; i < CardData.pool.Length; i++)
        {
            _cards.Add(CardData.pool[i]);
        }

        dnd = GetComponent<DragAndDrop>();

        Deck1.Game = this;
        Deck2.Game = this;

        Deck1.playerNum = 0;
        Deck2.playerNum = 1;

        points = new int[2];

        Deck1.CreateCards(this, CGameSave.Inst.ttData.Deck);

        yield return null;

        BossData.Boss boss = BossData.bosses[CGameSave.Inst.ttData.SelectedBoss];

        BossAvatar.sprite = boss.profile;
        BossName.text = boss.name;

        Deck2.CreateCards(this, boss.deck, true);

        yield return null;

        CreateBoard();

        yield return null;

        dnd.OnDrop += OnDrop;
        dnd.OnRelease += OnRelease;

        players.Add(Deck1);
        players.Add(Deck2);

        SetPlayers();

        // While the game tutorial is unseen, both hands start paused and IsPaused blocks the bot's
        // Play.
        if (!SaveData.Inst.ttGameTutorialSeen)
        {
            IsPaused = true;

            players[currentPlayer].Pause();
            players[otherPlayer].Pause();
        }

        for (int i = 0; i < Scores.Length; i++)
        {
            // Score displays are only shown in multi-round mode (_victoriesToEnd not 1).
            Scores[i].transform.parent.gameObject.SetActive(_victoriesToEnd != 1);
        }

        SetScores();

        yield return null;
        DataCollection.BossAttempt(CGameSave.Inst.ttData.SelectedBoss);
        LoadingScreen.DoneLoading();
    }

    public void Exit()
    {
        // The menu is activated first and Show runs on the next frame, after the menu object has
        // become active.
        _confirmMenu.gameObject.SetActive(true);

        GlobalValues.ExecuteNextFrame(() =>
        {
            _confirmMenu.Show(_confirmCloseText, aState =>
                {
                    if (aState)
                    {
                        LoadingScreen.Load(GlobalValues.GameMapScene);
                    }
                },
                _confirmYesText, _confirmNoText, false);
        });
    }

    private int playedCards;
    private int round = 1;

    private int[] points;

    private int otherPlayer
    {
        // Alternates 0 and 1, so it assumes exactly two players.
        get { return ((currentPlayer + 1) % 2); }
    }

    private int currentPlayer;

    /// <summary>
    /// Resumes the current hand and pauses the other. The "your turn" banner is hidden on the bot's
    /// turn and shown on player 0's turn unless the match has ended.
    /// </summary>
    public void PauseAndResumePlayers(bool ended = false)
    {
        players[currentPlayer].Resume();
        players[otherPlayer].Pause();

        if (currentPlayer != 0)
        {
            YourTurn.Hide(false);
        }
        else if (currentPlayer == 0 && !ended)
        {
            YourTurn.Show(false);
        }
    }

    private void SetPlayers()
    {
        // With two players this picks 0 or 1 with equal odds.
        currentPlayer = UnityEngine.Random.Range(0, players.Count);

        PauseAndResumePlayers();
    }

    /// <summary>
    /// Links each slot to its grid neighbours. Adyacent[0] is three slots back, [1] the next in the
    /// row, [2] three ahead and [3] the previous in the row, so sides 0/2 and 1/3 face each other.
    /// For the centre slot 4 of a 3×3 board: [0]=1, [1]=5, [2]=7, [3]=3. Slot 2 gets no [1] because
    /// 2 % 3 == 2, and slots from index 6 on never get a [2] link.
    /// </summary>
    private void CreateBoard()
    {
        for (int i = 0; i < boardSlots.Count; i++)
        {
            BoardSlot slot = boardSlots[i];

            dnd.AddDrop(slot.GetComponent<Drop>());

            if (i > 2)
            {
                slot.Adyacent[0] = boardSlots[i - 3];
            }

            if (i % 3 != 0)
            {
                slot.Adyacent[3] = boardSlots[i - 1];
            }

            if (boardSlots.Count > (i + 1))
            {
                if (i % 3 != 2)
                {
                    slot.Adyacent[1] = boardSlots[i + 1];
                }
            }

            if (boardSlots.Count > (i + 3))
            {
                if (i < (2 * 3))
                {
                    slot.Adyacent[2] = boardSlots[i + 3];
                }
            }
        }
    }

    private void OnRelease(Drag drag)
    {
        // A released card is put back into the drop it last sat in.
        drag.LastDrop.SetDrag(drag);
    }

    /// <summary>
    /// Flips the neighbour on one side to the placed card's owner only when it belongs to the other
    /// player and its value is strictly lower. A 7 beside a 5 converts it; a 5 beside a 5 does not.
    /// Missing slots or empty slots return without change.
    /// </summary>
    private void ConvertAdyacent(BoardSlot slot, TTCard card, int side)
    {
        //Get the adyacent slot and card, if exist:
        BoardSlot adyacentSlot = slot.Adyacent[side];

        if (!adyacentSlot)
        {
            return;
        }

        TTCard adyacent = adyacentSlot.Card;

        if (!adyacent)
        {
            return;
        }

        //No convertir si es del mismo player:
        if (adyacent.Owner == card.Owner)
        {
            return;
        }

        int opposite = (side + 2) % 4;

        //Convert if greater:
        if (adyacent.Get() < card.Get())
        {
            adyacent.Convert(card.Owner, true);
        }
    }

    /// <summary>
    /// Called only after a full board, so every slot holds a card to hide. The drags are reset and
    /// the placement count restarts for the next round.
    /// </summary>
    private void NewRound()
    {
        for (int i = 0; i < boardSlots.Count; i++)
        {
            boardSlots[i].Card.Hide(true);
        }

        dnd.ResetDrags();

        playedCards = 0;
        round++;
    }

    /// <summary>
    /// Returns both hands and the score to the start state. Play resumes after one second with
    /// IsPaused cleared and a freshly randomized first player.
    /// </summary>
    public void Restart()
    {
        dnd.ResetDrags();

        playedCards = 0;
        Deck1.Restart();
        Deck2.Restart();

        round = 1;

        points = new int[2];

        for (int i = 0; i < Scores.Length; i++)
        {
            Scores[i].transform.parent.gameObject.SetActive(_victoriesToEnd != 1);
        }

        SetScores();

        YourTurn.Hide(false);

        GlobalValues.ExecuteAfterTime(() =>
        {
            IsPaused = false;

            SetPlayers();
        }, 1);
    }

    /// <summary>
    /// Unlocking happens only when the selected boss is the highest one unlocked. That case
    /// advances UnlockedBoss, grants the boss's cardGift and flags the new-card notification. The
    /// closing saves persist both save objects whether or not anything unlocked.
    /// </summary>
    private bool CheckUnlockBoss()
    {
        bool unlock = false;
        BossData.Boss boss = BossData.bosses[CGameSave.Inst.ttData.SelectedBoss];

        if (CGameSave.Inst.ttData.SelectedBoss == CGameSave.Inst.ttData.UnlockedBoss)
        {
            CGameSave.Inst.ttData.UnlockedBoss++;
            CGameSave.Save();

            CGameSave.Inst.ttData.UnlockedCardIndex[boss.cardGift] = true;
            unlock = true;
        }

        if (unlock)
        {
            SaveData.Inst.newCardNotificationSeen = false;
        }

        CGameSave.Save();
        SaveData.Save();

        return unlock;
    }

    /// <summary>
    /// Returns 1 if player 1 owns more than half the slots, -1 if fewer, 0 if exactly half. On nine
    /// slots 0 cannot happen: 5 or more gives 1, 4 or fewer gives -1.
    /// </summary>
    private int CheckVictory()
    {
        // Reads Card on every slot, so it is only called once the board is full.
        int player1Count = boardSlots.Sum(slot => (slot.Card.Owner == Deck1) ? 1 : 0);

        int victory = 0;

        if (player1Count > boardSlots.Count / 2f)
        {
            victory = 1;
        }
        else if (player1Count < boardSlots.Count / 2f)
        {
            victory = -1;
        }

        return victory;
    }

    private IEnumerator End()
    {
        yield return new WaitForSeconds(_endGameDelay);

        BossData.Boss boss = BossData.bosses[CGameSave.Inst.ttData.SelectedBoss];

        int win = 0;
        bool unlock = false;

        // At max level 1 with several rounds the result comes from round points, not board
        // ownership, so a tied score counts as a loss.
        if (GlobalValues.maxGameLevel == 1 && _victoriesToEnd != 1)
        {
            if (points[0] > points[1])
            {
                win = 1;
            }
        }
        else
        {
            win = CheckVictory();
        }

        // Check if player won
        if (win == 1)
        {
            // Only a win reports the victory and can unlock; a draw (0) is treated like a loss
            // (-1) from here on.
            DataCollection.BossVictory(CGameSave.Inst.ttData.SelectedBoss);
            unlock = CheckUnlockBoss();
        }

        // The end screen gets the win flag, the boss and its index, the boss count and whether an
        // unlock happened.
        EndGame.gameObject.SetActive(true);
        EndGame.End(win == 1, boss, CGameSave.Inst.ttData.SelectedBoss, BossData.bosses.Length, unlock);
    }

    public void PlaceCard(BoardSlot holder, TTCard card)
    {
        //Disable drag:
        card.GetComponent<Drag>().enabled = false;
        // A placed card stops being draggable. Resume also skips cards sitting on board slots, so
        // it stays off in later turns.
        card.GetComponent<Drag>().Log.Add("disabling because placing");

        // Log just to help with the visualization
        string s = string.Empty;
        for (int j = 0; j < 4; j++)
        {
            s += (card.Get() + " ");
        }

        // In this mode every card on the board is checked in slot order, cards of both owners
        // included. A card flipped by an earlier slot can therefore flip its own neighbours when
        // its slot comes up later in the same pass.
        if (_evaluateAllWhenPlacing)
        {
            // Evaluate all slots
            for (int i = 0; i < boardSlots.Count; i++)
            {
                TTCard boardCard = boardSlots[i].Card;

                if (boardCard == null)
                    continue;

                for (int j = 0; j < 4; j++)
                {
                    ConvertAdyacent(boardSlots[i], boardCard, j);
                }
            }
        }
        else
        {
            // Evaluate only the slot that the card was placed in
            for (int j = 0; j < 4; j++)
            {
                ConvertAdyacent(holder, card, j);
            }
        }

        bool end = false;

        // Counts placements in the current round; reaching the slot count means the board is full.
        playedCards++;

        if (playedCards >= boardSlots.Count)
        {
            if (_victoriesToEnd != 1)
            {
                int victory = CheckVictory();

                if (victory > 0)
                {
                    points[0]++;
                }
                else if (victory < 0)
                {
                    points[1]++;
                }

                SetScores();

                // The match ends at the victory target or at the last round. With _victoriesToEnd
                // 3 and _roundsToEnd 5, scores of 2–2 after round 5 still end it, and End then
                // compares the points.
                if (points[0] >= _victoriesToEnd
                    || points[1] >= _victoriesToEnd
                    || round == _roundsToEnd)
                {
                    end = true;

                    // Ending and pausing both hands run after _afterTurnDelay. The end flag
                    // meanwhile keeps the "your turn" banner from showing.
                    GlobalValues.ExecuteAfterTime( () =>
                    {
                        StartCoroutine(End());

                        IsPaused = true;
                        players[currentPlayer].Pause();
                        players[otherPlayer].Pause();
                    },
                        _afterTurnDelay);
                }
                else
                {
                    // The round winner starts the next round; on a tied board the turn passes to
                    // the other player.
                    if (victory > 0)
                    {
                        currentPlayer = 0;
                    }
                    else if (victory < 0)
                    {
                        currentPlayer = 1;
                    }
                    else
                    {
                        currentPlayer = otherPlayer;
                    }

                    GlobalValues.ExecuteAfterTime(NewRound, _afterTurnDelay);
                }
            }
            else
            {
                end = true;

                GlobalValues.ExecuteAfterTime( () =>
                {
                    StartCoroutine(End());

                    IsPaused = true;
                    players[currentPlayer].Pause();
                    players[otherPlayer].Pause();
                },
                    _afterTurnDelay);
            }
        }

        // In single-victory mode the turn always passes. In multi-round mode it passes only while
        // the board is not full, so the starter chosen above for the new round is kept.
        if (_victoriesToEnd == 1 || (playedCards < boardSlots.Count && _victoriesToEnd != 1))
        {
            currentPlayer = otherPlayer;
        }

        PauseAndResumePlayers(end);
    }

    private void SetScores()
    {
        for (int i = 0; i < Scores.Length; i++)
        {
            Scores[i].text = points[i].ToString();
        }
    }

    private void OnDrop(Drag drag, Drop drop)
    {
        // Drops on anything that is not a board slot, such as a hand holder, are ignored.
        var slot = drop.GetComponent<BoardSlot>();

        if (!slot)
        {
            return;
        }

        var card = drag.GetComponent<TTCard>();

        PlaceCard(slot, card);
    }
}

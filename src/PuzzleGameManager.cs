/*
 * Plays rounds of a rotating picture puzzle. Loading fetches a sprite per item. Each round then
 * builds a _columns × _rows grid of pieces, each showing its own cell of the round's picture at a
 * random quarter turn. Pieces report turns through MayCheckResult, which compares the upright
 * count with the previous one. A drop scores wrong and marks the round as tried. Reaching all
 * upright scores once as right or retry, locks clicks and starts NextRound, which waits and then
 * loads the next picture or ends the game. EnableClicks runs on each state change and round load,
 * so pieces take clicks only while playing an unsolved round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rotating puzzle: a tap turns a piece 90°; a round ends when all are upright, and turning an upright piece away is wrong.
/// </summary>
public class PuzzleGameManager : GameManager
{
    [SerializeField]
    private PuzzlePiece _piecePrefab;                                           // Pieza
    [SerializeField]
    private RectTransform _piecesRoot;                                          // Área de la imagen
    [SerializeField]
    private int _columns = 2;
    [SerializeField]
    private int _rows = 2;
    [SerializeField]
    private float _waitAfterRound = 1.5f;                                       // Espera antes de la siguiente imagen

    private List<Sprite> _pictures = new List<Sprite>();
    /// <summary>
    /// Starts empty, so the first LoadRound and EnableClicks can loop over it without a null check.
    /// </summary>
    private PuzzlePiece[] _pieces = new PuzzlePiece[0];
    private int _round;
    /// <summary>
    /// Upright count after the last reported turn; MayCheckResult compares against it.
    /// </summary>
    private int _upright;
    /// <summary>
    /// Set by any wrong turn in the round, turning the final score into a retry.
    /// </summary>
    private bool _tried;
    /// <summary>
    /// Keeps a solved round from scoring twice and keeps clicks off until the next round.
    /// </summary>
    private bool _solved;
    /// <summary>
    /// Kept so a reload can stop a pending move to the next round.
    /// </summary>
    private Coroutine _next;

    public static PuzzleGameManager Game { get; private set; }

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
        // Stops a pending NextRound so it cannot advance or end the freshly loaded game.
        if (_next != null)
            StopCoroutine(_next);
        _pictures.Clear();
        foreach (CCourse.GameItem tItem in _data.items)
            yield return GlobalValues.GetImage(tItem.image, (aSprite) => _pictures.Add(aSprite));

        _round = 0;
        LoadRound();
        // One point per picture, that is, per round.
        SetMaxScore(_pictures.Count);
        SetState(State.HelpScreen);
    }

    protected override void Update()
    {
        base.Update();
        if (_state == State.Start)
            SetState(State.Playing);
    }

    protected override void SetState(State aState)
    {
        base.SetState(aState);
        // Runs after the base call, so click state follows the new _state.
        EnableClicks();
    }

    private void EnableClicks()
    {
        foreach (PuzzlePiece tPiece in _pieces)
            tPiece.ClickEnabled = _state == State.Playing && !_solved;
    }

    private void LoadRound()
    {
        // Removes the previous round's pieces before the grid is rebuilt.
        foreach (PuzzlePiece tPiece in _pieces)
            Destroy(tPiece.gameObject);
        _pieces = new PuzzlePiece[_columns * _rows];

        for (int i = 0; i < _pieces.Length; i++)
        {
            // In a 2×2 grid, i = 3 gives c = 1, r = 1: the piece anchors from (0.5, 0) to (1,
            // 0.5), the bottom-right cell, and its image from (-1, 0) to (1, 2), so the picture's
            // bottom-right quarter shows in it.
            int c = i % _columns, r = i / _columns;
            PuzzlePiece tPiece = Instantiate(_piecePrefab, _piecesRoot, false);
            tPiece.name = "Piece " + (i + 1);
            // The piece takes its cell of the grid, row 0 on top.
            Place((RectTransform)tPiece.transform, (float)c / _columns, 1 - (float)(r + 1) / _rows, (float)(c + 1) / _columns, 1 - (float)r / _rows);
            // Its picture spans the whole grid, so the piece shows its own part of it.
            Place(tPiece.Image.rectTransform, -c, r + 1 - _rows, _columns - c, r + 1);
            // Every piece of a round shows the same picture, the one for the current round.
            tPiece.Image.sprite = _pictures[_round];
            // Set before the piece's Start, which turns it.
            tPiece.Position = Random.Range(0, 4);
            _pieces[i] = tPiece;
        }
        // If every piece came out upright, one random piece gets a non-zero turn (1 to 3), so no
        // round starts solved.
        if (Upright() == _pieces.Length)
            _pieces[Random.Range(0, _pieces.Length)].Position = Random.Range(1, 4);

        foreach (PuzzlePiece tPiece in _pieces)
            tPiece.AnimateEntry();
        // Baseline for MayCheckResult, taken after the fix-up above.
        _upright = Upright();
        _tried = false;
        _solved = false;
        EnableClicks();
    }

    private static void Place(RectTransform aRect, float aMinX, float aMinY, float aMaxX, float aMaxY)
    {
        aRect.anchorMin = new Vector2(aMinX, aMinY);
        aRect.anchorMax = new Vector2(aMaxX, aMaxY);
        // Zero offsets make the rect match its anchors exactly.
        aRect.offsetMin = aRect.offsetMax = Vector2.zero;
    }

    private int Upright()
    {
        int tCount = 0;
        foreach (PuzzlePiece tPiece in _pieces)
            if (tPiece.Position == 0)
                tCount++;
        return tCount;
    }

    // Called by a piece after each turn.
    public override void MayCheckResult()
    {
        int tUpright = Upright();
        // Only a drop is wrong: going from 3 upright to 2 means an upright piece was turned away,
        // while a turn that keeps or raises the count is not scored.
        if (tUpright < _upright)
        {
            RegisterWrongAnswer();
            GameUI.Inst.feedbackSystem.ShowCorrectFeedback(false);
            _tried = true;
        }
        _upright = tUpright;

        // The !_solved check stops a late report from scoring a solved round again.
        if (tUpright == _pieces.Length && !_solved)
        {
            _solved = true;
            // With _solved now true, this turns off clicks on every piece.
            EnableClicks();
            if (_tried)
                RegisterRetryAnswer();
            else
                RegisterRightAnswer();
            GameUI.Inst.feedbackSystem.ShowCorrectFeedback(true);
            _next = StartCoroutine(NextRound());
        }
    }

    private IEnumerator NextRound()
    {
        yield return new WaitForSeconds(_waitAfterRound);
        // Advances to the next picture; past the last one the game ends.
        _round++;
        if (_round < _pictures.Count)
            LoadRound();
        else
            SetState(State.EndGame);
    }
}

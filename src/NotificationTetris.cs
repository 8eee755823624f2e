/*
 * Runs a notification sorting game. Loading shuffles a copy of the items, makes a tile per item,
 * stacks the tiles from the board's top edge upward and sets each falling. _column keeps the tiles
 * still in play, ordered bottom to top, and Link tells each tile which one it rests on. While
 * playing, a touch selects the first column tile under the pointer, and no new selection is made
 * until Unselected is called. MoveUp, Swiped and the dock getters are public for outside callers:
 * they restack a tile at the top, score a swipe and hand out successive dock spots. The game ends
 * once every tile is correctly sorted.
 */
using System.Collections;
using System.Collections.Generic;
using CollectionExtensions;
using UnityEngine;

/// <summary>
/// Notification sorting game: tiles fall stacked in a column, the lowest going back on top; swiped to its side a tile docks.
/// </summary>
public class NotificationTetris : GameManager
{
    [SerializeField]
    private NotificationElement _elementPrefab;                                 // Notificación
    [SerializeField]
    private Transform _board;                                                   // Contenedor de notificaciones
    [SerializeField]
    private Transform _rightDock;                                               // Donde quedan las de la derecha
    [SerializeField]
    private Transform _leftDock;                                                // Donde quedan las de la izquierda
    [SerializeField]
    private Vector3 _dockStep = new Vector3(0, 0.5f, 0);                        // Separación entre notificaciones acopladas
    [SerializeField]
    private float _speed = 1.5f;                                                // Velocidad de caída

    private List<NotificationElement> _elements = new List<NotificationElement>();
    /// <summary>
    /// Index 0 is the lowest tile; only tiles still falling or waiting are kept here, so sorted
    /// tiles drop out.
    /// </summary>
    private List<NotificationElement> _column = new List<NotificationElement>(); // De abajo hacia arriba
    /// <summary>
    /// Set by a touch in Update and cleared only through Unselected.
    /// </summary>
    private NotificationElement _selected;
    /// <summary>
    /// Count of spots already handed out on the right dock; GetRightDock uses it to stack the next
    /// one.
    /// </summary>
    private int _rightDocked;
    private int _leftDocked;
    /// <summary>
    /// Raised only by correct swipes; the game ends when it reaches the tile count.
    /// </summary>
    private int _sorted;

    public override IEnumerator LoadDataCoroutine()
    {
        foreach (NotificationElement tElement in _elements)
            Destroy(tElement.gameObject);
        _elements.Clear();
        _column.Clear();
        _selected = null;
        _rightDocked = _leftDocked = _sorted = 0;

        // Shuffles a copy, so the order of _data.items is left as loaded.
        List<CCourse.GameItem> tItems = new List<CCourse.GameItem>(_data.items);
        tItems.ShuffleInPlace();
        // The first tile starts just above the board, the others stacked on it, out of view.
        float tY = GetBounds().bounds.max.y;
        for (int i = 0; i < tItems.Count; i++)
        {
            NotificationElement tElement = Instantiate(_elementPrefab);
            Sprite tSprite = null;
            // Waits for each tile's image before placing the next tile.
            yield return GlobalValues.GetImage(tItems[i].image, (aSprite) => tSprite = aSprite);
            tElement.SetContent(tItems[i].value, tItems[i].text, _board, tSprite);
            tElement.name = "Notification " + (i + 1);
            tElement.SetSpeed(_speed);
            // tY rises by Half before and after placing; if Half gives 0.5 both times, a start of
            // 5 puts the tile at 5.5 and the next tile's base at 6.
            tY += Half(tElement);
            tElement.SetPos(new Vector3(0, tY, tElement.GetPos().z));
            tY += Half(tElement);
            tElement.Fall();
            _elements.Add(tElement);
            _column.Add(tElement);
        }
        // Linking runs once all tiles are in the column, so each one gets the tile added before
        // it.
        Link();

        // One point per tile.
        SetMaxScore(_elements.Count);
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
                if (_selected == null && CTouchInputControl.GetOneTouchDown())
                {
                    Vector2 tPos = Camera.main.ScreenToWorldPoint(CTouchInputControl.GetOneTouchPos());
                    // Walks bottom to top and stops at the first hit, so of overlapping tiles the
                    // lower one is selected.
                    foreach (NotificationElement tElement in _column)
                    {
                        if (tElement.Clicked(tPos))
                        {
                            _selected = tElement;
                            tElement.SetSelected(true);
                            break;
                        }
                    }
                }
                break;
        }
    }

    private static float Half(NotificationElement aElement)
    {
        // Measured from the tile's current position: GetHeight minus its y.
        return aElement.GetHeight() - aElement.GetPos().y;
    }

    // Each tile of the column rests on the one before it.
    private void Link()
    {
        // The bottom tile gets null, as nothing is below it.
        for (int i = 0; i < _column.Count; i++)
            _column[i].SetBelow(i > 0 ? _column[i - 1] : null);
    }

    public float GetBottom()
    {
        // Board measures taken from the shared bounds, offered as public getters.
        return GetBounds().bounds.min.y;
    }

    public float GetHalfWidth()
    {
        return GetBounds().bounds.extents.x;
    }

    // Takes the tile out of the column and drops it again from the top.
    public void MoveUp(NotificationElement aElement)
    {
        // Removed first, so the top tile measured below is another tile and not this one.
        _column.Remove(aElement);
        float tY = GetBounds().bounds.max.y;
        if (_column.Count > 0)
            tY = Mathf.Max(tY, _column[_column.Count - 1].GetHeight() + Half(aElement));
        aElement.SetPos(new Vector3(0, tY, aElement.GetPos().z));
        _column.Add(aElement);
        // Relinking makes this tile rest on the old top, and the tile that rested on it now rests
        // on the tile below.
        Link();
        aElement.Fall();
    }

    public void Swiped(NotificationElement aElement, bool aCorrect)
    {
        if (aCorrect)
        {
            // A tile already tried scores as a retry instead of a right answer.
            if (aElement.Tried())
                RegisterRetryAnswer();
            else
                RegisterRightAnswer();
            aElement.SetDead(true);
            aElement.Stop();
            // Taken out of the column and relinked, so the tile above now rests on the one below
            // the gap.
            _column.Remove(aElement);
            Link();
            _sorted++;
        }
        else
        {
            // A wrong swipe leaves the tile in the column.
            RegisterWrongAnswer();
        }
        GameUI.Inst.feedbackSystem.ShowCorrectFeedback(aCorrect);
        // Checked after both outcomes, but only a correct swipe can make it true.
        if (_sorted == _elements.Count)
            SetState(State.EndGame);
    }

    public Vector3 GetRightDock()
    {
        // Post-increment: the first call returns the dock's own position, and with a step of (0,
        // 0.5, 0) the third returns the dock position plus (0, 1, 0).
        return _rightDock.position + _dockStep * _rightDocked++;
    }

    public Vector3 GetLeftDock()
    {
        return _leftDock.position + _dockStep * _leftDocked++;
    }

    public void Unselected()
    {
        // Lets the next touch in Update select a tile.
        _selected = null;
    }
}

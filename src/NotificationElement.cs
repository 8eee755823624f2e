/*
 * Drives one falling card in a stacking game run by the NotificationTetris manager. A card falls
 * until it rests on the card below it, or reaches the manager's bottom, where it calls MoveUp.
 * When selected it grows and follows horizontal drags. On release it either slides back to center
 * or reports a swipe: to its own side it docks and shrinks, to the other side it slides off and
 * calls MoveUp marked as tried. While not selected, its alpha fades with distance from center.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class NotificationElement : MonoBehaviour
{
    [SerializeField]
    private TextMeshPro _text;
    [SerializeField]
    private SpriteRenderer _image;
    [SerializeField]
    private GameObject _textObject;
    [SerializeField]
    private float _slideTime = 0.1f;
    [SerializeField]
    private float _minDistanceToCenter = 0.5f;
    [SerializeField]
    private Vector3 _selectedSize = Vector3.one * 1.5f;
    [SerializeField]
    private Vector3 _smallSize = Vector3.one * 0.5f;

    private float _originZ;
    private Vector3 _normalSize;

    private bool _right;
    private Transform _transform;
    private bool _dead;
    private float _speed;
    private bool _hasText;
    private bool _tried;
    private NotificationElement _below;
    private BoxCollider2D _collider;
    private SpriteRenderer[] _renderers;
    private NotificationTetris _gameManager;

    /// <summary>
    /// The manager is found lazily by casting GameManager.Inst, and it stays null while that
    /// instance is not a NotificationTetris.
    /// </summary>
    private NotificationTetris gameManager
    {
        get
        {
            if (_gameManager == null)
            {
                _gameManager = GameManager.Inst as NotificationTetris;
            }
            return _gameManager;
        }
    }

    enum State
    {
        FALLING,
        IDLE,
        STOPPED
    }
    private State _state;
    private bool _selected;
    private bool _sliding;
    private Vector3 _prevTouchPos;
    private Vector3 _fromPos;
    private Vector3 _target;
    private float _slideTimer;
    private bool _centered;
    private bool _kill;
    private bool _out;

    void Awake()
    {
        _transform = transform;
        _collider = GetComponent<BoxCollider2D>();
        _renderers = GetComponentsInChildren<SpriteRenderer>();
        // The scale and depth captured here are the base for ChangeSize, which multiplies target
        // sizes by _normalSize and offsets depths from _originZ.
        _normalSize = _transform.localScale;
        _originZ = _transform.position.z;
    }

    public void SetContent(bool aRight, string aText, Transform aParent, Sprite aImage)
    {
        _right = aRight;
        _text.text = aText;
        // Text counts as present only when non-null and non-empty; without it the text object is
        // never shown on selection.
        _hasText = aText != null && aText != string.Empty;

        _transform.SetParent(aParent);
        // Resets the card for a new use: scale one, centered, fully opaque, text hidden, and the
        // out, kill and tried flags cleared.
        _transform.localScale = Vector3.one;
        _target = Vector3.zero;
        _centered = true;
        SetAlpha(1f);

        _image.sprite = aImage;

        _textObject.SetActive(false);

        _out = false;
        _kill = false;
        _tried = false;
    }

    public bool IsRight()
    {
        return _right;
    }

    private void SetState(State aState)
    {
        _state = aState;
        switch (_state)
        {
            case (State.FALLING):
                break;
            case (State.IDLE):
                break;
        }
    }

    public void Update()
    {
        // Nothing runs while paused; once play has stopped, only a selected card keeps updating so
        // its drag or slide can finish.
        if (gameManager.IsPaused() || (!gameManager.IsPlaying() && !_selected))
        {
            return;
        }
        switch (_state)
        {
            case (State.FALLING):
                _transform.position -= Vector3.up * _speed * Time.deltaTime;

                if(_below != null)
                {
                    // The resting center is the top of the card below plus this card's half
                    // height: a top of 2.0 and a half height of 0.5 give 2.5.
                    float aTop = _below.GetHeight() + _collider.bounds.extents.y;
                    if(_transform.position.y <= aTop)
                    {
                        _transform.position = new Vector3(_transform.position.x, aTop, _transform.position.z);
                        SetState(State.IDLE);
                        return;
                    }
                } else if(_transform.position.y <= gameManager.GetBottom())
                {
                    // With no card below, reaching the bottom hands this card to the manager's
                    // MoveUp instead of stopping it.
                    gameManager.MoveUp(this);
                }
                break;
            case (State.IDLE):
                // top of below
                float tLimit;
                if (_below != null)
                {
                    tLimit = _below.GetHeight() + _collider.bounds.extents.y;
                } else
                {
                    tLimit = gameManager.GetBottom();
                }

                // The limit adds a second half height, so the card falls again only when it is
                // more than half its height above its rest: 3.0 in the example above.
                tLimit += _collider.bounds.extents.y;
                if (_transform.position.y > tLimit)
                {
                    SetState(State.FALLING);
                    return;
                }
                break;
        }

        if (_selected)
        {
            if(!_sliding)
            {
                if(CTouchInputControl.GetOneTouchDown())
                {
                    var tPos = Camera.main.ScreenToWorldPoint(CTouchInputControl.GetOneTouchPos());
                    if(_collider.OverlapPoint(tPos))
                    {
                        _sliding = true;
                        _prevTouchPos = Camera.main.ScreenToWorldPoint(CTouchInputControl.GetOneTouchPos());
                        return;
                    }
                }
                // Lerps from _fromPos to _target over _slideTime. When done it snaps, sends a
                // killed card through MoveUp at full alpha, and ends selection.
                if (_slideTimer < _slideTime)
                {
                    _transform.position = Vector3.Lerp(_fromPos, _target, _slideTimer / _slideTime);
                } else
                {
                    _transform.position = _target;

                    if(_kill)
                    {
                        gameManager.MoveUp(this);
                        SetAlpha(1f);
                        _kill = false;
                    }

                    SetSelected(false);
                }
                _slideTimer += Time.deltaTime;
            } else
            {
                // On release the slide restarts from the current position. With GetHalfWidth 4 and
                // _minDistanceToCenter 0.5 the limit is 2: past it the card counts as swiped and
                // aims for x ±6, otherwise it slides back to x 0. The swipe is right when the
                // release side, positive x meaning right, matches _right.
                if(!CTouchInputControl.GetOneTouch())
                {
                    _sliding = false;
                    _slideTimer = 0f;
                    _fromPos = _transform.position;
                    float aLimit = gameManager.GetHalfWidth() * _minDistanceToCenter;
                    if(Mathf.Abs(_transform.position.x) > aLimit)
                    {
                        _target = _fromPos;
                        _target.x = Mathf.Sign(_transform.position.x) * aLimit * 3f;
                        bool tRight = (_transform.position.x > 0) == _right;
                        gameManager.Swiped(this, tRight);
                        if(tRight)
                        {
                            // A right swipe aims for the dock on that side, shrinks the card and
                            // marks it out, so the distance fade stops applying.
                            if(_transform.position.x > 0)
                            {
                                _target = gameManager.GetRightDock();
                            } else
                            {
                                _target = gameManager.GetLeftDock();
                            }
                            Shrink();
                            _out = true;
                            SetAlpha(1f);
                        } else {
                            // A wrong swipe slides off to ±6; _kill makes the finished slide call
                            // MoveUp, and _tried records the miss.
                            _tried = true;
                            _kill = true;
                        }
                    } else
                    {
                        _target = _fromPos;
                        _target.x = 0f;
                    }
                } else
                {
                    var tPos = Camera.main.ScreenToWorldPoint(CTouchInputControl.GetOneTouchPos());
                    _transform.position += Vector3.right * (tPos.x- _prevTouchPos.x);
                    _prevTouchPos = tPos;
                }
            }
        }

        if (!_out && !_selected)
        {
            // _centered skips the fade while the card sits exactly at x 0; any other x clears it
            // until x returns to 0.
            if (_centered)
            {
                if (_transform.position.x != 0)
                {
                    _centered = false;
                }
            } else
            {
                var tAbs = Mathf.Abs(_transform.position.x);
                float tAlpha;
                float aLimit = gameManager.GetHalfWidth() * _minDistanceToCenter;
                // Alpha is 1 within the limit and falls linearly to 0 over the next two limits:
                // with limit 2, x 4 gives (4 - 2) / 4 = 0.5 and x 6 gives 0.
                if (tAbs < aLimit)
                {
                    tAlpha = 1f;
                } else
                {
                    tAlpha = Mathf.Lerp(1f, 0f, (tAbs - aLimit) / (aLimit * 2));
                }

                SetAlpha(tAlpha);

                if(_transform.position.x == 0)
                {
                    _centered = true;
                }
            }
        }
    }

    public void SetAlpha(float aAlpha)
    {
        for (int i = 0; i < _renderers.Length; i++)
        {
            SpriteRenderer r = _renderers[i];
            Color aColor = r.color;
            aColor.a = aAlpha;
            r.color = aColor;
        }
        var tColor = _text.color;
        tColor.a = aAlpha;
        _text.color = tColor;
    }

    public bool IsDead()
    {
        return _dead;
    }

    public void SetDead(bool aDead)
    {
        _dead = aDead;
    }

    public void SetSpeed(float aSpeed)
    {
        _speed = aSpeed;
    }

    public void SetPos(Vector3 aPos)
    {
        _transform.position = aPos;
    }

    public Vector3 GetPos()
    {
        return _transform.position;
    }

    public void SetBelow(NotificationElement aElement)
    {
        _below = aElement;
    }

    /// <summary>
    /// World y of the collider's top edge, which the card above uses to find its resting height.
    /// </summary>
    public float GetHeight()
    {
        return _collider.bounds.center.y + _collider.bounds.extents.y;
    }

    public void Fall() {
        SetState(State.FALLING);
    }

    public void Stop()
    {
        SetState(State.STOPPED);
    }

    public bool Clicked(Vector2 aPos)
    {
        return _collider.OverlapPoint(aPos);
    }

    /// <summary>
    /// Selecting enlarges the card and starts a drag from the current touch, so a fresh selection
    /// already counts as held. Deselecting restores normal size unless the card is docked, then
    /// notifies the manager.
    /// </summary>
    public void SetSelected(bool aValue)
    {
        _selected = aValue;
        if(_selected)
        {
            Enlarge();
            _sliding = true;
            _prevTouchPos = Camera.main.ScreenToWorldPoint(CTouchInputControl.GetOneTouchPos());
        } else
        {
            if(!_out)
            {
                SetNormalSize();
            }
            gameManager.Unselected();
        }

        if(_hasText)
        {
            _textObject.SetActive(_selected);
        }
    }

    public void Shrink()
    {
        StartCoroutine(ChangeSize(_smallSize, 0, _slideTime));
    }

    public void Enlarge()
    {
        StartCoroutine(ChangeSize(_selectedSize, 5f, _slideTime));
    }

    public void SetNormalSize()
    {
        StartCoroutine(ChangeSize(Vector3.one, 0, _slideTime));
    }

    /// <summary>
    /// The time counter advances by a fixed 0.01 per step, so the loop runs aTime / 0.01 steps (10
    /// for 0.1) and each step waits at least a frame; exact final values are then set. Depth ends
    /// at _originZ minus aZPos, so Enlarge ends 5 below the original z.
    /// </summary>
    IEnumerator ChangeSize(Vector3 aTargetSize, float aZPos, float aTime)
    {
        Vector3 tOrigin = _transform.localScale;
        Vector3 tTargetSize = Vector3.Scale(_normalSize, aTargetSize);
        float tOriginZ = _transform.position.z;
        float tTargetZ = _originZ - aZPos;
        float tTime = 0;
        const float delay = 0.01f;
        while(tTime < aTime)
        {
            _transform.localScale = Vector3.Lerp(tOrigin, tTargetSize, tTime / aTime);
            _transform.position = new Vector3(_transform.position.x, _transform.position.y, Mathf.Lerp(tOriginZ, tTargetZ, tTime / aTime));
            tTime += delay;
            yield return new WaitForSeconds(delay);
        }
        _transform.position = new Vector3(_transform.position.x, _transform.position.y, tTargetZ);
        _transform.localScale = tTargetSize;
    }

    public bool Tried()
    {
        return _tried;
    }
}

/*
 * Lets the player fling an object left or right with one touch as a binary answer. The owner calls
 * SetStartData to fix the rest pose and distances, then calls ApiUpdate every frame to step a
 * four-state machine. The object stays idle until a touch lands on its collider, follows the
 * finger while dragged, and then either slides back to rest or slides off-screen while fading out.
 * Releasing past _maxDistance fires the select callback with the chosen side, and the end of the
 * slide-off fires the leave callback. Restart restores the faded alphas and must follow a
 * slide-off, since only entering that state captures them.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LateralSwipeController : MonoBehaviour
{
    Transform _transform;

    [SerializeField]
    TextMeshPro _trueGraphic;
    [SerializeField]
    TextMeshPro _falseGraphic;

    /// <summary>
    /// _timeState counts seconds in the current state; SetState zeroes it and ApiUpdate adds the
    /// frame time at its end.
    /// </summary>
    enum State { IDLE, DRAGGED, RETURNING, LEAVING }
    State _state;
    float _timeState;

    Vector3 _startPos;
    Vector3 _middlePos;
    Quaternion _startRot;
    Quaternion _middleRot;

    Vector3 _targetPos;

    /// <summary>
    /// Horizontal drag in world units that separates a throw from a snap-back, and also the drag at
    /// which a side label reaches full opacity.
    /// </summary>
    float _maxDistance;

    Color _trueColor;
    Color _trueTransparent;
    Color _falseColor;
    Color _falseTransparent;

    Action<bool> _onSelect;
    Action _onLeave;

    [SerializeField]
    float _returnTime = 0.3f;
    /// <summary>
    /// One full width of the game bounds, which is how far a thrown object travels.
    /// </summary>
    float _distanceLeave;

    SpriteRenderer[] _graphics;
    TextMeshPro[] _texts;
    /// <summary>
    /// Alpha of every child sprite, followed by every child text, captured as the slide-off starts;
    /// Restart reads it back.
    /// </summary>
    float[] _startingTransparencies;

    bool _leavingRight;

    Collider2D _collider;
    Vector3 _prevTouchPos;

    bool _interactable;

    [SerializeField]
    float _maxDistanceToCenter = 0.3f;

    [SerializeField]
    float _rotationIntensity = 1;
    [SerializeField]
    float _maxRotation = 20;

    [SerializeField]
    bool _trueIsRight = true;

    private void Awake()
    {
        _transform = transform;
        _collider = GetComponent<Collider2D>();
    }

    void Start()
    {
        // Keeps each label's authored color and a zero-alpha copy, then hides both labels until a
        // drag begins.
        _trueColor = _trueGraphic.color;
        _trueTransparent = _trueColor;
        _trueTransparent.a = 0;        
        _falseColor = _falseGraphic.color;
        _falseTransparent = _falseColor;
        _falseTransparent.a = 0;

        _trueGraphic.color = _trueTransparent;
        _falseGraphic.color = _falseTransparent;

        _interactable = true;
    }

    void SetState(State aState)
    {
        _state = aState;
        _timeState = 0;

        if(_state == State.IDLE)
        {
            return;
        }
        else if(_state == State.DRAGGED)
        {
            return;
        }
        else if(_state == State.RETURNING)
        {
            // Snapshots the release pose so the return is lerped from where the finger let go.
            _middlePos = _transform.position;
            _middleRot = _transform.rotation;
        }
        else if(_state == State.LEAVING)
        {
            _middlePos = _transform.position;
            // Targets one full bounds width farther out in the throw direction.
            _targetPos = _middlePos + Vector3.right * (_leavingRight ? 1 : -1) * _distanceLeave;
            _startingTransparencies = new float[_graphics.Length + _texts.Length];

            for (int i = 0; i < _graphics.Length; i++)
                _startingTransparencies[i] = _graphics[i].color.a;
            for (int i = 0; i < _texts.Length; i++)
                _startingTransparencies[i + _graphics.Length] = _texts[i].color.a;
        }
    }

    public void ApiUpdate()
    {
        if (_state == State.IDLE)
        {
            // A drag starts only when a new touch, converted to world space on the z = 0 plane,
            // lies inside this object's collider.
            if (_interactable && CTouchInputControl.GetOneTouchDown())
            {
                Vector3 p = Camera.main.ScreenToWorldPoint((Vector3)CTouchInputControl.GetOneTouchPos());
                p.z = 0;

                if (_collider.OverlapPoint(p))
                {
                    _prevTouchPos = p;
                    SetState(State.DRAGGED);
                    return;
                }
            }
        }
        else if (_state == State.DRAGGED)
        {
            // With interaction off, the drag is treated as released this frame.
            bool touching = _interactable ? CTouchInputControl.GetOneTouch() : false;

            if (touching)
            {
                Vector3 p = Camera.main.ScreenToWorldPoint((Vector3)CTouchInputControl.GetOneTouchPos());
                p.z = 0;

                // Moves by the touch delta instead of snapping to the finger, so the grab offset
                // is kept.
                _transform.position += (p - _prevTouchPos);
                _prevTouchPos = p;
            }

            float dist = (_transform.position - _startPos).x;
            // Tilt grows with horizontal offset up to _maxRotation degrees: with intensity 1 and a
            // maximum of 20, an offset of 30 gives 20. The sign makes the tilt follow the drag
            // direction.
            float rot = Mathf.Sign(dist) * Mathf.Min(Mathf.Abs(dist * _rotationIntensity), _maxRotation);
            _transform.rotation = Quaternion.Euler(-Vector3.forward * rot);

            bool isTrue = IsTrue(dist);

            if (isTrue)
            {                
                // The lerp factor is the offset as a fraction of _maxDistance, signed so it is
                // positive on this label's side; Color.Lerp clamps it, so the label is fully shown
                // from the threshold on.
                _trueGraphic.color = Color.Lerp(_trueTransparent, _trueColor, (_trueIsRight ? 1 : -1) * dist / _maxDistance);
                _falseGraphic.color = _falseTransparent;
            }
            else
            {
                _trueGraphic.color = _trueTransparent;
                _falseGraphic.color = Color.Lerp(_falseTransparent, _falseColor, (_trueIsRight ? -1 : 1) * dist / _maxDistance);
            }

            if (!touching)
            {
                // Past the threshold, the answer is reported at once, before the slide-off
                // animation starts.
                if (Mathf.Abs(dist) > _maxDistance)
                {
                    if (_onSelect != null) _onSelect(isTrue);
                    _leavingRight = dist > 0;
                    SetState(State.LEAVING);
                }
                else
                {
                    SetState(State.RETURNING);
                }
                return;
            }
        }
        else if(_state == State.RETURNING)
        {
            float dist = (_transform.position - _startPos).x;

            if (IsTrue(dist))
            {
                _trueGraphic.color = Color.Lerp(_trueTransparent, _trueColor, (_trueIsRight ? 1 : -1) * dist / _maxDistance);
                _falseGraphic.color = _falseTransparent;
            }
            else
            {
                _trueGraphic.color = _trueTransparent;
                _falseGraphic.color = Color.Lerp(_falseTransparent, _falseColor, (_trueIsRight ? -1 : 1) * dist / _maxDistance);
            }

            // Eases back linearly over _returnTime seconds, while the labels fade with the offset
            // computed above.
            if (_timeState < _returnTime)
            {
                float p = _timeState / _returnTime;
                _transform.position = Vector3.Lerp(_middlePos, _startPos, p);
                _transform.rotation = Quaternion.Lerp(_middleRot, _startRot, p);
            }
            else
            {
                // Snaps exactly to the rest pose so no leftover offset remains from the last
                // frame.
                _transform.position = _startPos;
                _transform.rotation = _startRot;

                _trueGraphic.color = _trueTransparent;
                _falseGraphic.color = _falseTransparent;

                SetState(State.IDLE);
                return;
            }
        }
        else if(_state == State.LEAVING)
        {
            // Slides out and fades every child from its captured alpha to 0 over _returnTime,
            // along with the label on the throw side.
            if (_timeState < _returnTime)
            {
                _transform.position = Vector3.Lerp(_middlePos, _targetPos, _timeState / _returnTime);

                for (int i = 0; i < _graphics.Length; i++)
                {
                    Color p = _graphics[i].color;
                    _graphics[i].color = new Color(p.r, p.g, p.b, Mathf.Lerp(_startingTransparencies[i], 0, _timeState / _returnTime));
                }
                for (int i = 0; i < _texts.Length; i++)
                {
                    Color p = _texts[i].color;
                    _texts[i].color = new Color(p.r, p.g, p.b, Mathf.Lerp(_startingTransparencies[i + _graphics.Length], 0 , _timeState / _returnTime));
                }

                if (_leavingRight == _trueIsRight)
                {
                    _trueGraphic.color = Color.Lerp(_trueColor, _trueTransparent, _timeState / _returnTime);
                }
                else
                {
                    _falseGraphic.color = Color.Lerp(_falseColor, _falseTransparent, _timeState / _returnTime);
                }
            }
            else
            {
                _transform.position = _targetPos;

                for (int i = 0; i < _graphics.Length; i++)
                {
                    Color p = _graphics[i].color;
                    _graphics[i].color = new Color(p.r, p.g, p.b, 0);
                }
                for (int i = 0; i < _texts.Length; i++)
                {
                    Color p = _texts[i].color;
                    _texts[i].color = new Color(p.r, p.g, p.b, 0);
                }

                if (_leavingRight == _trueIsRight)
                { 
                    _trueGraphic.color = _trueTransparent;
                }
                else
                {              
                    _falseGraphic.color = _falseTransparent;
                }

                // The leave callback runs before the return to idle, so it may move the object or
                // call Restart.
                if (_onLeave != null) _onLeave();
                SetState(State.IDLE);
            }
        }

        // Branches that return after SetState skip this, since SetState has already zeroed the
        // timer.
        _timeState += Time.deltaTime;
    }

    /// <summary>
    /// True when the drag is on the side configured as true; an offset of exactly 0 counts as left.
    /// </summary>
    bool IsTrue(float aDist)
    {
        return _trueIsRight == aDist > 0;
    }

    void UpdateDistances()
    {
        // Rerun on screen size changes so thresholds scale with the visible width: a width of 10
        // with _maxDistanceToCenter 0.3 gives a throw threshold of 3.
        _distanceLeave = GameManager.Inst.GetBounds().bounds.extents.x * 2;
        _maxDistance = _distanceLeave * _maxDistanceToCenter;
    }

    public void SetOnSelect(Action<bool> aCallback)
    {
        // Removing first keeps the same delegate from being subscribed twice.
        _onSelect -= aCallback;
        _onSelect += aCallback;
    }
    public void RemoveOnSelect(Action<bool> aCallback)
    {
        _onSelect -= aCallback;
    }

    public void SetOnLeave(Action aCallback)
    {
        _onLeave -= aCallback;
        _onLeave += aCallback;
    }
    public void RemoveOnLeave(Action aCallback)
    {
        _onLeave -= aCallback;
    }

    /// <summary>
    /// Takes the current pose as rest, computes distances, subscribes to screen resizes and caches
    /// every child sprite and text for the fades.
    /// </summary>
    public void SetStartData()
    {
        _startPos = _transform.position;
        _startRot = _transform.rotation;
        UpdateDistances();
        MobileEvents.AddOnScreenSizeChange(UpdateDistances);

        _graphics = GetComponentsInChildren<SpriteRenderer>();
        _texts = GetComponentsInChildren<TextMeshPro>();
    }
    private void OnDestroy()
    {
        MobileEvents.RemoveOnScreenSizeChange(UpdateDistances);
    }

    public void SetInteractable(bool aState)
    {
        _interactable = aState;
    }

    public void SetTrueFalseText(string aTrueText, string aFalseText)
    {
        _trueGraphic.text = aTrueText;
        _falseGraphic.text = aFalseText;
    }

    public void Restart()
    {
        for (int i = 0; i < _graphics.Length; i++)
        {
            Color p = _graphics[i].color;
            _graphics[i].color = new Color(p.r, p.g, p.b, _startingTransparencies[i]);
        }
        for (int i = 0; i < _texts.Length; i++)
        {
            Color p = _texts[i].color;
            _texts[i].color = new Color(p.r, p.g, p.b, _startingTransparencies[i + _graphics.Length]);
        }

        // The rest position becomes wherever the caller has placed the object, while rotation goes
        // back to the stored rest rotation.
        _startPos = transform.position;
        _transform.rotation = _startRot;

        _trueGraphic.color = _trueTransparent;
        _falseGraphic.color = _falseTransparent;

        SetState(State.IDLE);
    }
}

/*
 * Lets the user pan and pinch-resize an image's RectTransform by touch or mouse drag, and toggles
 * a zoom on double tap. When no input is active, it eases the image back so its size is not below
 * its anchored area and its edges do not pull inside it. Update handles pinch and drag first, and
 * only on idle frames does it run the animation, which lerps anchoredPosition and sizeDelta from
 * an origin to a target over _adjustTime. The snap-back and double-tap paths share those
 * origin/target fields, with _autoAdjust and _time driving both. Listed buttons can be made
 * non-interactable while the image moves and turned back on once it is still.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CImageSizeManipulator : MonoBehaviour {

    [SerializeField]
    private float _adjustTime = 0.3f;
    [SerializeField]
    private bool _enableButtonWhenStill;
    [SerializeField]
    private Button[] _buttons;
    [SerializeField]
    private float _doubleTapTime;
    [SerializeField]
    private DoozyUI.UIElement _parent;
    [SerializeField]
    private Canvas _canvas;

    [SerializeField]
    private float _zoomSize = 2f;

    private RectTransform _transform;

    private bool _autoAdjust;
    private Vector2 _originPos;
    private Vector2 _originSize;
    private Vector2 _targetPos;
    private Vector2 _targetSize;
    private float _time;

    private bool _oneTap;
    private float _tapTimer;
    private Vector3 _prevMousePos;

	void Awake ()
	{
        _transform = transform as RectTransform;
	}

    void Start()
    {
    }

    public void ResetPosition()
    {
        _transform.anchoredPosition = Vector2.zero;
        _transform.sizeDelta = Vector2.zero;
    }

    void Update () {

        // Nothing runs, including the double-tap timer, while the parent element reports that it
        // is not visible.
        if (!_parent.isVisible)
            return;

        if ( Input.touchCount >= 2)
        {
            Touch touchOne = Input.GetTouch(0);
            Touch touchTwo = Input.GetTouch(1);

            // Rebuilds the distance between the two fingers on the previous frame by subtracting
            // each touch's delta from its position. The change in distance, divided by the canvas
            // scale factor to get canvas units, is what Resize receives.
            float prevLength = (touchOne.position - touchOne.deltaPosition - touchTwo.position + touchTwo.deltaPosition).magnitude;
            float length = (touchOne.position - touchTwo.position).magnitude;

            Resize((length - prevLength) / _canvas.scaleFactor);
        }

        if (Input.GetMouseButtonDown(0))
        {
            // Seeds the previous mouse position on press, so the first drag frame moves by zero.
            _prevMousePos = Input.mousePosition;
        }

        if (Input.touchCount > 0)
        {
            _autoAdjust = false;
            Vector2 delta = Vector2.zero;
            // Each touch's delta is turned into a speed using that touch's own deltaTime, then
            // rescaled by the frame's deltaTime. The results are averaged over all touches, so two
            // fingers pan by their mean movement.
            foreach (var item in Input.touches)
            {
                Vector2 d = item.deltaPosition;
                Debug.Log(item.deltaTime);
                if (item.deltaTime != 0)
                {
                    d /= item.deltaTime;
                }
                d *= Time.deltaTime;
                delta += d;
            }
            delta /= Input.touchCount;
            Move(delta / _canvas.scaleFactor);
        }
        else if (Input.GetMouseButton(0))
        {
            _autoAdjust = false;
            Vector2 delta = Input.mousePosition - _prevMousePos;
            _prevMousePos = Input.mousePosition;
            Move(delta / _canvas.scaleFactor);
        }
        else
        {
            if (_autoAdjust)
            {
                if (_time < _adjustTime)
                {
                    float ratio = _time / _adjustTime;
                    _transform.anchoredPosition = Vector2.Lerp(_originPos, _targetPos, ratio);
                    _transform.sizeDelta = Vector2.Lerp(_originSize, _targetSize, ratio);
                    _time += Time.deltaTime;
                }
                else
                {
                    _transform.anchoredPosition = _targetPos;
                    _transform.sizeDelta = _targetSize;
                    _autoAdjust = false;
                }
            }
            else
            {
                _originPos = _transform.anchoredPosition;
                _targetPos = _originPos;

                _originSize = _transform.sizeDelta;
                _targetSize = _originSize;

                // A negative sizeDelta means the image is smaller than its anchored area, so the
                // target size becomes zero.
                if (_originSize.x < 0f || _originSize.y < 0f)
                {
                    _targetSize = Vector2.zero;
                }

                // If an edge (position minus or plus half the extra size) has come inside zero,
                // the target is shifted back by that gap; e.g. extra width 200 and x 150 give 150
                // - 100 = 50, so the target x becomes 100. The y axis is handled the same way
                // below.
                if (_originPos.x - _targetSize.x*0.5f > 0f)
                {
                    _targetPos.x -= _originPos.x - _targetSize.x * 0.5f;
                }
                else if (_originPos.x + _targetSize.x * 0.5f < 0)
                {
                    _targetPos.x -= _originPos.x + _targetSize.x * 0.5f;
                }

                if (_originPos.y - _targetSize.y * 0.5f > 0f)
                {
                    _targetPos.y -= _originPos.y - _targetSize.y * 0.5f;
                }
                else if (_originPos.y + _targetSize.y * 0.5f < 0)
                {
                    _targetPos.y -= _originPos.y + _targetSize.y * 0.5f;
                }

                // The animation starts only when a correction is needed; otherwise this branch
                // recomputes the targets on every idle frame.
                if (_targetPos != _originPos || _targetSize != _originSize)
                {
                    _autoAdjust = true;
                    _time = 0f;
                }
            }

            if (_enableButtonWhenStill)
            {
                foreach (var item in _buttons)
                {
                    item.interactable = true;
                }
            }
        }

        // A first release opens the double-tap window. A second release inside it toggles between
        // the rest state (position and sizeDelta all zero) and the zoomed size.
        if (TouchUp())
        {
            if (!_oneTap)
            {
                _oneTap = true;
                _tapTimer = 0f;
            }
            else if (_tapTimer < _doubleTapTime)
            {
                if (_transform.anchoredPosition.x == 0f && _transform.anchoredPosition.y == 0f &&
                    _transform.sizeDelta.x == 0f && _transform.sizeDelta.y == 0f)
                {
                    _targetPos = Vector2.zero;
                    // The extra size is rect.size times (_zoomSize - 1): a 400-wide rect with
                    // _zoomSize 2 gets sizeDelta 400, which doubles its width.
                    _targetSize = _transform.rect.size * (_zoomSize - 1f);
                }
                else
                {
                    _targetPos = Vector2.zero;
                    _targetSize = Vector2.zero;
                }

                _originPos = _transform.anchoredPosition;
                _originSize = _transform.sizeDelta;
                _autoAdjust = true;
                _time = 0f;
            }
        }

        // The timer keeps counting until it passes _doubleTapTime, and passing it closes the
        // first-tap window.
        if (_tapTimer > _doubleTapTime)
        {
            _oneTap = false;
        }
        else
        {
            _tapTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// A release is either a single touch ending or the left mouse button going up.
    /// </summary>
    bool TouchUp()
    {
        if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            return true;
        }

        if (Input.GetMouseButtonUp(0))
        {
            return true;
        }

        return false;
    }
    void Resize(float aDelta)
    {
        DisableButton();
        // Moving both corners outward by half the delta grows sizeDelta by the full delta on each
        // axis while the centre stays in place.
        _transform.offsetMin -= (aDelta * 0.5f) * Vector2.one;
        _transform.offsetMax += (aDelta * 0.5f) * Vector2.one;
    }

    void Move(Vector2 aDelta)
    {
        DisableButton();
        _transform.anchoredPosition += aDelta;
    }
    /// <summary>
    /// Makes every listed button non-interactable except the one the EventSystem currently has
    /// selected; the idle branch of Update turns them back on.
    /// </summary>
    void DisableButton()
    {
        if (_enableButtonWhenStill)
        {
            foreach (var item in _buttons)
            {
                if (EventSystem.current.currentSelectedGameObject != item.gameObject)
                {
                    item.interactable = false;
                }
            }
        }
    }
}

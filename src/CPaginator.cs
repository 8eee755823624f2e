/*
 * Turns a row of equal-width pages into a swipeable book by moving one content rectangle sideways.
 * CreateEmptyPages lays out one screen-wide RectTransform per page, and showing page i means
 * placing the content at minus i page widths. Update runs a small state machine: IDLE waits for a
 * touch inside the paginator or an arrow key, SAMPLING waits GlobalValues.SampleTime and starts a
 * drag only for mostly horizontal motion, SLIDING follows the finger within the first and last
 * page, and RETURNING animates to the chosen page and raises _onChangePage. _ratio and the
 * page-change threshold are set only in ScreenSizeChangeRoutine, so a screen size change must be
 * handled before swipes scale correctly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CPaginator : MonoBehaviour
{
    private enum State { IDLE, SAMPLING, SLIDING, RETURNING }

    [SerializeField] private UnityEvent _onChangePage;

	[SerializeField] private RectTransform _content;
    [SerializeField] private RectTransform[] _obstructions;
    /// <summary>
    /// Fraction of the screen width a release must pass to change page. Example: screen 1920 by
    /// 1080, reference height 1080 gives ratio 1, so the threshold is 1920 * 0.3 = 576 units.
    /// </summary>
    [SerializeField] private float _maxDistance = 0.3f;
    [SerializeField] private bool _truncateSlide;
    [SerializeField] private float _transitionTime = 0.3f;
    [SerializeField] private Camera _UICamera;

    [Header("Teclas de scroll")]
    [SerializeField] private KeyCode[] _rightKey;
    [SerializeField] private KeyCode[] _leftKey;
    [SerializeField] private KeyCode[] _upKey;
    [SerializeField] private KeyCode[] _downKey;

	private RectTransform _transform;
    private RectTransform[] _pages;
    private Canvas _canvas;
    private CanvasScaler _canvasScaler;

    /// <summary>
    /// Canvas reference height divided by screen height, which turns screen-pixel touch positions
    /// into canvas units.
    /// </summary>
    private float _ratio;
    private Vector2 _prevTouchPos;
    private float _maxDistToCenter;

    private Vector2 _origin;
    private Vector2 _target;

    /// <summary>
    /// Set by Stop and cleared by Resume. While set, Update does nothing except finish a RETURNING
    /// animation.
    /// </summary>
    private bool _stop;

    private State _state;
    /// <summary>
    /// Reset by SetState and advanced at the end of Update, so each state sees the time since it
    /// was entered.
    /// </summary>
    private float _time;

	public int currentPage { get; private set; }

	public int Length { get { return _pages.Length; } }
	/// <summary>
	/// True once CreateEmptyPages has built the page array.
	/// </summary>
	public bool Initialized { get { return _pages != null; } }

    private void Awake()
    {
        _canvas = GetComponentInParent<Canvas>();
        _canvasScaler = _canvas.GetComponent<CanvasScaler>();
		_transform = GetComponent<RectTransform>();
    }

	private void ApiStart()
	{
		MobileEvents.AddOnScreenSizeChange(OnScreenSizeChange);

        SetState(State.IDLE);
	}

    private void OnDestroy()
    {
		MobileEvents.RemoveOnScreenSizeChange(OnScreenSizeChange);
    }

    /// <summary>
    /// SAMPLING records the touch origin in screen pixels for the direction test, and RETURNING
    /// records where the content starts so the animation blends from there.
    /// </summary>
    private void SetState(State aState)
    {
        _state = aState;
        _time = 0;

        switch(_state)
        {
            case State.IDLE:
                break;

            case State.SAMPLING:
                _origin = CTouchInputControl.GetOneTouchPos();
                break;

            case State.SLIDING:
                break;

            case State.RETURNING:
                _origin = _content.anchoredPosition;
                break;
        }
    }

	private void Update()
	{
		if(_stop)
        {
            if(_state != State.RETURNING)
            {
                return;
            }
        }

		switch(_state)
		{
			case State.IDLE:
                if(CTouchInputControl.GetOneTouchDown()) // pointer down
                {
                    // Stores the scaled position even when the touch falls on an obstruction;
                    // SAMPLING renews it when it hands over to SLIDING.
                    GetTouchPos(out _prevTouchPos);
                    // A touch on any obstruction, or outside this paginator, never starts a drag.
                    if(PointerOn(CTouchInputControl.GetOneTouchPos()))
                    {
                        SetState(State.SAMPLING);
                        return;
                    }
                }

                // Keys are read only when no drag started this frame, and SetPage ignores a step
                // past either end.
                if(RightPressed())
                {
                    SetPage(currentPage + 1);
                    return;
                }

                if(LeftPressed())
                {
                    SetPage(currentPage - 1);
                    return;
                }

				break;

            case State.SAMPLING:
				if(!CTouchInputControl.GetOneTouch())
                {
                    SetState(State.IDLE);
                    return;
                }

                // If the motion is mostly vertical, the state stays SAMPLING and, with the timer
                // already past SampleTime, the test repeats each frame until release or until the
                // motion turns horizontal.
                if(_time >= GlobalValues.SampleTime)
                {
                    Vector2 shift = CTouchInputControl.GetOneTouchPos() - _origin;
                    if(Mathf.Abs(shift.x) > Mathf.Abs(shift.y))
                    {
						// Vertical motion is dropped so the content only moves sideways; the shift is
						// scaled to canvas units and SLIDING counts on from the finger's position now.
						shift.y = 0;
						_content.anchoredPosition += shift * _ratio;
						GetTouchPos(out _prevTouchPos);

						// LeftBorder is the last page's position, the most negative, and
						// RightBorder is page 0 at zero, so the content never passes either end.
						var left = LeftBorder();
						if(_content.anchoredPosition.x < left)
						{
							_content.anchoredPosition = Vector2.right * left;
						}
						else
						{
							var right = RightBorder();
							if(_content.anchoredPosition.x > right)
							{
								_content.anchoredPosition = Vector2.right * right;
							}
						}

                        SetState(State.SLIDING);
                    }

					return;
                }

				break;

			case State.SLIDING:

				if(CTouchInputControl.GetOneTouch())
                {
					Vector2 fingerPos;
					GetTouchPos(out fingerPos);
					// Both positions are scaled by _ratio, so the step is already in canvas units.
					var distance = fingerPos.x - _prevTouchPos.x;

                    _content.anchoredPosition += Vector2.right * distance;

                    var left = LeftBorder();

					if(_content.anchoredPosition.x < left)
					{
						_content.anchoredPosition = Vector2.right * left;
					}
					else
					{
						var right = RightBorder();
						if(_content.anchoredPosition.x > right)
						{
							_content.anchoredPosition = Vector2.right * right;
						}
					}

                    _prevTouchPos = fingerPos;
                }
				else
                {
                    // Positive when the content has moved left of the current page. Example: page
                    // width 1000 on page 2 puts it at -2000, so content at -2400 gives 400, which
                    // is more than a 300 threshold and moves to page 3 unless page 2 is the last.
                    var distToCenter = GetItemPosition(currentPage) - _content.anchoredPosition.x;

                    if(distToCenter > _maxDistToCenter && currentPage < _pages.Length - 1)
                    {
                        ++currentPage;
                    }
                    else if(distToCenter < -_maxDistToCenter && currentPage > 0)
                    {
                        --currentPage;
                    }

                    _target = Vector2.right * GetItemPosition(currentPage);

                    SetState(State.RETURNING);
                    return;
                }

				break;

			case State.RETURNING:
                if(_time < _transitionTime)
                {
					// Linear blend, so with a 0.3 s transition the content is halfway at 0.15 s.
					_content.anchoredPosition = Vector2.Lerp(_origin, _target, _time / _transitionTime);
                }
                else
                {
                    _content.anchoredPosition = _target;
                    // Raised on every arrival, even when the release snapped back to the same
                    // page.
                    _onChangePage.Invoke();
                    SetState(State.IDLE);
                    return;
                }

                break;
        }

        _time += Time.deltaTime;
	}

    public void CreateEmptyPages(int aLength)
    {
        // Replaces any earlier page array with new empty pages named by index, then animates to
        // page 0 through SetPage.
        _pages = new RectTransform[aLength];

        for(int i = 0; i < _pages.Length; ++i)
        {
			var newGO = new GameObject("Page " + i);
			
			var newPage = newGO.AddComponent<RectTransform>();
			_pages[i] = newPage;
        }

        OrderPages();
		LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);

        SetPage(0);
    }

	private void OrderPages()
	{
		// Anchors to the left edge at full height with the pivot at the middle of the left side,
		// so anchoredPosition.x is the left edge's offset.
		_content.anchorMin = Vector2.zero;
		_content.anchorMax = Vector2.up;

        // Screen width in canvas units. Example: 1920 pixels at scale 2 gives 960, so three pages
        // make the content 2880 wide, with page i at 960 * i.
        var screenWidth = Screen.width / _canvas.scaleFactor;

		_content.sizeDelta = Vector2.right * screenWidth * _pages.Length;
		_content.pivot = Vector2.up * 0.5f;

        for(int i = 0; i < _pages.Length; ++i)
        {
            var page = _pages[i];
            
            page.SetParent(_content);
			page.localScale = Vector3.one;

			page.anchorMin = Vector2.zero;
			page.anchorMax = Vector2.up;
			page.sizeDelta = Vector2.right * screenWidth;
			page.pivot = Vector2.up * 0.5f;

			page.anchoredPosition = Vector2.right * i * screenWidth;
        }
	}

	public void OnScreenSizeChange()
	{
        StartCoroutine(ScreenSizeChangeRoutine());
	}

    /// <summary>
    /// Does nothing beyond finding the canvas until pages exist. It then waits three frames, lays
    /// the pages out again, recomputes the ratio and threshold, and snaps to the current page
    /// without animating or raising _onChangePage.
    /// </summary>
    private IEnumerator ScreenSizeChangeRoutine()
    {
        if(_canvas == null)
        {
            _canvas = GetComponentInParent<Canvas>();
            _canvasScaler = _canvas.GetComponent<CanvasScaler>();
        }

        if(_pages != null)
        {
            yield return null;
            yield return null;
			yield return null;

			OrderPages();

			// Example: reference height 1080 on a 2160-pixel-high screen gives 0.5.
			_ratio = _canvasScaler.referenceResolution.y / Screen.height;

			// Rescales the last finger position so a drag in progress does not jump by the change
			// of ratio.
			if(CTouchInputControl.GetOneTouch())
			{
				GetTouchPos(out _prevTouchPos);
			}

			_maxDistToCenter = Screen.width * _ratio * _maxDistance;
			_content.anchoredPosition = Vector2.right * GetItemPosition(currentPage);

        }
    }

    private void GetTouchPos(out Vector2 aPos)
    {
        aPos = CTouchInputControl.GetOneTouchPos() * _ratio;
    }

	private float GetItemPosition(int aItem)
	{
		// Page width is the content width divided by the page count, so page i sits at minus i
		// widths and page 0 at zero.
		return -(_content.sizeDelta.x / _pages.Length) * aItem;
	}

	/// <summary>
	/// Indices outside the pages are ignored. Instant moves land on the next frame and still raise
	/// _onChangePage, and other moves animate from the current position through RETURNING.
	/// </summary>
	public void SetPage(int aPage, bool aInstant = false)
	{
		if(aPage >= 0 && aPage < _pages.Length)
		{
			currentPage = aPage;
			_target = Vector2.right * GetItemPosition(aPage);

			if(aInstant)
			{
                GlobalValues.ExecuteNextFrame(() => {
                    _content.anchoredPosition = _target;
				    _onChangePage.Invoke();
				    SetState(State.IDLE);
                });			
			}
			else
			{
				SetState(State.RETURNING);
			}
		}
	}

	private bool PointerOn(Vector2 aPos)
	{
        for(int i = 0; i < _obstructions.Length; ++i)
        {
            if(RectContainsPoint(_obstructions[i], aPos))
            {
                return false;
            }
        }

		return RectContainsPoint(_transform, aPos);
	}

	private bool RectContainsPoint(RectTransform aTransform, Vector2 aPos)
	{
		return RectTransformUtility.RectangleContainsScreenPoint(aTransform, aPos, _UICamera);
	}

    private float LeftBorder() { return GetItemPosition(_pages.Length - 1); }
    private float RightBorder() { return GetItemPosition(0); }

	/// <summary>
	/// Only the first child is destroyed, so a page is expected to hold at most one content object.
	/// </summary>
	public void RemovePageContent(int aPage)
	{
		if(aPage >= 0 && aPage < _pages.Length)
		{
			var page = _pages[aPage];

            if(page.childCount > 0)
            {
                Destroy(page.GetChild(0).gameObject);
            }
		}
	}

	/// <summary>
	/// Parents the content to the page and stretches it to fill the page exactly at unit scale,
	/// after removing the page's first child.
	/// </summary>
	public void SetPageContent(RectTransform aContent, int aPage)
	{
		if(aPage >= 0 && aPage < _pages.Length)
		{
			RemovePageContent(aPage);

			aContent.SetParent(_pages[aPage]);
			aContent.anchorMin = Vector2.zero;
			aContent.anchorMax = Vector2.one;
			aContent.anchoredPosition = Vector2.zero;
			aContent.sizeDelta = Vector2.zero;
			aContent.localScale = Vector3.one;
		}
	}

    public Transform GetCurrentPageContent()
    {
        return _pages[currentPage].GetChild(0);
    }

    public Transform GetPageContent(int aPage)
    {
        if (aPage >= 0 && aPage < _pages.Length)
        {
            return _pages[aPage].GetChild(0);
        }

        return null;
    }

    /// <summary>
    /// Cancels a touch still being sampled. A drag already under way stays in SLIDING but is
    /// frozen, because Update returns early until Resume.
    /// </summary>
    public void Stop()
    {
        _stop = true;

        if(_state == State.SAMPLING)
        {
            SetState(State.IDLE);
        }
    }

    public void Resume()
    {
        _stop = false;
    }

    public Camera GetCamera()
    {
        return _UICamera;
    }

    public bool IsRunning()
    {
        return !_stop;
    }

    public bool IsMoving()
    {
        return _state == State.SLIDING || _state == State.RETURNING;
    }

	public int GetLastPageIndex()
	{
		return _pages.Length - 1;
	}

    /// <summary>
    /// True when any configured right key went down this frame, and false when none is configured.
    /// </summary>
    bool RightPressed()
    {
        for(int i = 0; i < _rightKey.Length; ++i)
        {
            if(Input.GetKeyDown(_rightKey[i]))
            {
                return true;
            }
        }

        return false;
    }

	/// <summary>
	/// Same test as RightPressed, for the configured left keys.
	/// </summary>
	bool LeftPressed()
	{
		for(int i = 0; i < _leftKey.Length; ++i)
		{
			if(Input.GetKeyDown(_leftKey[i]))
			{
				return true;
			}
		}

		return false;
	}

	public bool IsReady()
	{
		return _pages != null;
	}
}

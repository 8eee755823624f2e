using UnityEngine;

/// <summary>
/// One pointer, from the mouse or a single touch, in screen pixels.
/// </summary>
public static class CTouchInputControl {

	private const float SWIPE_THRESHOLD = 10f;

	private static int _frame = -1;
	private static Vector2 _pos;
	private static Vector2 _prevPos;
	private static Vector2 _pressPos;

	private static bool IsTouch
	{
		get { return Input.touchCount == 1; }
	}

	// Keeps the last position and the press position, once per frame.
	private static void Sample()
	{
		if (_frame == Time.frameCount)
		{
			return;
		}
		Vector2 tPos = IsTouch ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
		_prevPos = _frame == Time.frameCount - 1 ? _pos : tPos;
		_pos = tPos;
		_frame = Time.frameCount;
		if (GetOneTouchDown())
		{
			_pressPos = tPos;
		}
	}

	public static bool GetOneTouchDown()
	{
		return IsTouch ? Input.GetTouch(0).phase == TouchPhase.Began : Input.touchCount == 0 && Input.GetMouseButtonDown(0);
	}

	public static bool GetOneTouch()
	{
		if (IsTouch)
		{
			TouchPhase tPhase = Input.GetTouch(0).phase;
			return tPhase != TouchPhase.Ended && tPhase != TouchPhase.Canceled;
		}
		return Input.touchCount == 0 && Input.GetMouseButton(0);
	}

	public static bool GetOneTouchUp()
	{
		return IsTouch ? Input.GetTouch(0).phase == TouchPhase.Ended : Input.touchCount == 0 && Input.GetMouseButtonUp(0);
	}

	public static Vector2 GetOneTouchPos()
	{
		Sample();
		return _pos;
	}

	// Movement since the last frame.
	public static Vector2 GetTouchDelta()
	{
		Sample();
		return _pos - _prevPos;
	}

	// Movement since the press.
	public static Vector2 GetSwipe()
	{
		Sample();
		return _pos - _pressPos;
	}

	// True while the pointer is held and has moved away from where it was pressed.
	public static bool SwipeStarted()
	{
		return GetOneTouch() && GetSwipe().magnitude > SWIPE_THRESHOLD;
	}
}

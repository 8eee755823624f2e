using System.Collections;
using UnityEngine;

/// <summary>
/// Message built from a prefab that pops in, then hides on the next touch or after _autoHideTime
/// seconds.
/// </summary>
public class PopupMessage : MonoBehaviour
{
	[SerializeField] private GameObject _msgPrefab;
	private Transform _message;
	private bool _shown = false;
	// The show (with its auto-hide wait) or hide coroutine last started.
	private Coroutine _routine;
	[SerializeField] private float _popupTime = 0.3f;
	[SerializeField] private float _autoHideTime = 10f;

	// Use this for initialization
	void Start ()
	{
		_shown = false;
		_message = Instantiate(_msgPrefab, transform, false).transform;
		_message.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (_shown)
		{
			if (CTouchInputControl.GetOneTouchDown())
			{
				HideMessage();
			}
		}
	}

	public void ShowMessage()
	{
		if (!_shown)
		{
			// Stops a grow still running or a hide, so one show and one auto-hide run.
			if (_routine != null)
			{
				StopCoroutine(_routine);
			}
			_routine = StartCoroutine(ShowCoroutine());
		}
	}

	public void HideMessage()
	{
		if (_shown)
		{
			// Cleared at once, so more taps or the auto-hide start no second hide; the stop drops
			// a pending auto-hide, which would otherwise hide the next message early.
			_shown = false;
			StopCoroutine(_routine);
			_routine = StartCoroutine(HideCoroutine());
		}
	}

	IEnumerator ShowCoroutine()
	{
		float time = 0;
		_message.gameObject.SetActive(true);
		_message.localScale = Vector3.zero;
		while (time < _popupTime)
		{
			_message.localScale = Vector3.one * (time / _popupTime);
			yield return null;
			// Scaled deltaTime, so the grow animation stalls while timeScale is 0.
			time += Time.deltaTime;
		}
		_message.localScale = Vector3.one;
		// Set only once the grow finishes, so taps during the grow do not hide the message.
		_shown = true;
		// A value of 0 or less turns auto-hide off. The realtime wait ignores timeScale.
		if (_autoHideTime > 0)
		{
			yield return new WaitForSecondsRealtime(_autoHideTime);
			HideMessage();
		}
		yield break;
	}

	IEnumerator HideCoroutine()
	{
		float time = 0;
		_message.gameObject.SetActive(true);
		_message.localScale = Vector3.one;
		while (time < _popupTime)
		{
			_message.localScale = Vector3.one - (Vector3.one * (time / _popupTime));
			yield return null;
			time += Time.deltaTime;
		}
		// The message stays active at scale zero after hiding.
		_message.localScale = Vector3.zero;
		yield break;
	}
}

/*
 * Shows one-time help popups one after another, where a popup counts as seen once the PlayerPrefs
 * int under _prefName is non-zero. When enabled, a popup hides itself if another popup in its list
 * is Shown or it was already seen; otherwise it appears at full scale at once. Clicking the bound
 * button, or a screen size change when _triggerRotation is set, marks it seen and scales it away.
 * It then grows in the first popup in the list whose parent is active and that is not yet seen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HelpPopup : MonoBehaviour
{
	[SerializeField] private UnityEngine.UI.Button _boundButton;
	[SerializeField] private string _prefName = "help";
	[SerializeField] private bool _triggerRotation;
	[SerializeField] private float _transitionTime = 0.3f;
	private HelpPopup[] _popups;

	public bool Shown { get; private set; }

	public UnityEngine.UI.Button BoundButton
	{
		set
		{
			_boundButton = value;
			BindAction();
		}
	}

	void Start()
	{
		Shown = false;
		// OnEnable runs before Start, while the list is still empty, so the first check is made
		// here.
		if (_popups == null)
		{
			_popups = FindObjectsOfType<HelpPopup>();
			CheckShow();
		}
	}

	private void OnEnable()
	{
		CheckShow();
	}

	public void SetPopupList(HelpPopup[] aList)
	{
		_popups = aList;
	}

	public void CheckShow()
	{
		if (_popups == null)
		{
			return;
		}
		for (int i = 0; i < _popups.Length; ++i)
		{
			HelpPopup popup = _popups[i];
			if (popup != this && popup.Shown)
			{
				gameObject.SetActive(false);
				return;
			}
		}
		if (Available())
		{
			Show(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	private void BindAction()
	{
		if (_boundButton != null)
		{
			// Removing first keeps repeated binds from registering the handler twice.
			_boundButton.onClick.RemoveListener(OnAction);
			_boundButton.onClick.AddListener(OnAction);
		}
	}

	private void OnDestroy()
	{
		MobileEvents.RemoveOnScreenSizeChange(OnAction);
	}

	private void Show(bool instant)
	{
		gameObject.SetActive(true);
		BindAction();
		if (_triggerRotation)
		{
			MobileEvents.AddOnScreenSizeChange(OnAction);
		}
		if (!instant)
		{
			StartCoroutine(ShowRoutine());
		}
		Shown = true;
	}

	IEnumerator ShowRoutine()
	{
		float time = 0;
		while (time < _transitionTime)
		{
			// Linear growth: with _transitionTime 0.3, at time 0.15 the scale is 0.5. Unscaled
			// time keeps it running while timeScale is 0.
			transform.localScale = Vector3.one * (time / _transitionTime);
			yield return null;
			time += Time.unscaledDeltaTime;
		}
		transform.localScale = Vector3.one;
		yield break;
	}

	IEnumerator Hide()
	{
		float time = 0;
		while (time < _transitionTime)
		{
			transform.localScale = Vector3.one * (1f - (time / _transitionTime));
			yield return null;
			time += Time.unscaledDeltaTime;
		}
		gameObject.SetActive(false);
		yield break;
	}

	public bool Available()
	{
		// GetInt returns 0 for a missing key, so a popup that was never seen is available.
		return PlayerPrefs.GetInt(_prefName) == 0;
	}

	public void OnAction()
	{
		// Unity's equality reports a destroyed object as null, so a call that reaches a destroyed
		// popup returns here.
		if (this == null)
		{
			return;
		}
		PlayerPrefs.SetInt(_prefName, 1);
		PlayerPrefs.Save();
		Shown = false;
		// Coroutines cannot start on an inactive object, so an inactive popup is only disabled.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(Hide());
		}
		else
		{
			gameObject.SetActive(false);
		}
		for (int i = 0; i < _popups.Length; ++i)
		{
			HelpPopup popup = _popups[i];
			if (popup.transform.parent.gameObject.activeInHierarchy && popup.Available())
			{
				popup.Show(false);
				// Only one popup is shown per action; the unbinding below runs only when none is
				// left to show.
				return;
			}
		}
		if(_boundButton != null)
		{
			_boundButton.onClick.RemoveListener(OnAction);
		}
		MobileEvents.RemoveOnScreenSizeChange(OnAction);
	}
}

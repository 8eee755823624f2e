/*
 * Shows one multiple-choice answer in a text label, remembers whether it is correct or marked for
 * retry, and plays Animator triggers to show or hide it.
 */
using UnityEngine;
using TMPro;
using System;

public class CMultipleChoiceOption : MonoBehaviour
{
	[SerializeField] TextMeshProUGUI _text;
	bool _correct;
	bool _retry;

	Animator _anim;

	void Awake()
	{
		_anim = GetComponent<Animator>();
	}

	public void SetData(string aText, bool aCorrect)
	{
		_text.text = aText.Trim('\n', ' ');
		_correct = aCorrect;
		// Each new answer clears any earlier retry mark.
		_retry = false;
	}

	public bool IsCorrect()
	{
		return _correct;
	}

	public bool IsRetry()
	{
		return _retry;
	}

	public void SetRetry()
	{
		_retry = true;
	}

	public void SendToTop()
	{
		// Under a UI parent, the last sibling draws over the others.
		transform.SetAsLastSibling();
	}

	public void SendToBottom()
	{
		transform.SetAsFirstSibling();
	}

	public void Show()
	{
		_anim.SetTrigger("toTop");
	}

	public void Hide()
	{
		// The hide animation shows whether the answer was right.
		if (_correct)
		{
			_anim.SetTrigger("correctSi");
		}
		else
		{
			_anim.SetTrigger("correctNo");
		}
	}

	public void UnParent() {
		transform.parent = null;
	}
}

/*
 * A CDropZone that stores a text value and plays a "shake" or "reset" animator trigger on request.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class CTextDropZone : CDropZone
{
	private Animator anim;

	private RectTransform _rectTransform;

	public string ItemText { get; private set; }

	public RectTransform GetRectTransform
	{
		get
		{
			if (_rectTransform == null)
			{
				_rectTransform = transform as RectTransform;
			}
			return _rectTransform;
		}
	}

	public void SetText(string aText)
	{
		ItemText = aText;
	}

	/// <summary>
	/// Shake needs an Animator on this same object.
	/// </summary>
	void Awake()
	{
		anim = GetComponent<Animator>();
	}

	public void Shake(bool value)
	{
		if(value)
		{
			anim.SetTrigger("shake");
		} else
		{
			anim.SetTrigger("reset");
		}
	}
}

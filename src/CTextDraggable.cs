/*
 * A CDraggable that shows TextMeshPro text, takes its size through its LayoutElement, and asks
 * CDNDExercise.Inst to shake the drop zones while it is dragged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;

public class CTextDraggable : CDraggable
{
	[Header("Text")]
	[SerializeField] private TextMeshProUGUI _text;
	private RectTransform _rectTransform;

	public string ItemText { get; private set; }

	public RectTransform GetRectTransform
	{
		get
		{
			if (_rectTransform == null)
			{
				// Cached on first access; stays null if the transform is not a RectTransform.
				_rectTransform = transform as RectTransform;
			}
			return _rectTransform;
		}
	}

	public void SetText(string aText)
	{
		_text.text = aText;
		// The mesh and the parent's layout are rebuilt at once, so GetWidth and GetHeight read the
		// new text size in the same frame.
		_text.ForceMeshUpdate();
		ItemText = aText;
		LayoutRebuilder.ForceRebuildLayoutImmediate(_text.transform.parent as RectTransform);
	}

	/// <summary>
	/// CreatePlaceHolder copies these values, so the placeholder gets the same size.
	/// </summary>
	public void SetSize(float aWidth, float aHeight)
	{
		_layOutElement.preferredWidth = aWidth;
		_layOutElement.preferredHeight = aHeight;
	}

	public float GetWidth()
	{
		return (_text.transform as RectTransform).rect.width;
	}

	public float GetHeight()
	{
		return (_text.transform as RectTransform).rect.height;
	}

	public override void OnBeginDrag(PointerEventData _eventData)
	{
		base.OnBeginDrag(_eventData);
		CDNDExercise.Inst.ShakeDropzones(true);
		if (anim != null)
		{
			anim.SetTrigger("drag");
		}
	}

	public override void OnEndDrag(PointerEventData _eventData)
	{
		base.OnEndDrag(_eventData);
		CDNDExercise.Inst.ShakeDropzones(false);
		if (anim != null)
		{
			anim.SetTrigger("reset");
		}
	}
}

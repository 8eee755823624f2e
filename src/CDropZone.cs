/*
 * Receives CDraggable items. Pointer enter and exit move a dragged item's placeholder into this
 * zone, or out to the CPlaceHolderDropZone holder, and a drop makes this zone the item's
 * parentToReturn, which CDraggable.OnEndDrag then reparents to.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CDropZone : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
	#region public vars
	public CDraggable currentSelected;
	#endregion

	#region private vars
	/// <summary>
	/// When set, the zone holds one selected item and swaps on drop; pointer enter and exit then
	/// leave the placeholder alone.
	/// </summary>
	[SerializeField] private bool _limit;
	#endregion

	#region global vars
	/// <summary>
	/// Placeholder index at the last pointer exit, used by CDraggable.OnEndDrag as the return
	/// index.
	/// </summary>
	public int _lastSibling;
	public bool isPickupZone;
	#endregion

	public void OnDrop(PointerEventData _eventData)
	{
		CDraggable _d = _eventData.pointerDrag.GetComponent<CDraggable>();
		if (_d != null)
		{
			if (_limit)
			{
				// No children means the previous occupant has left, so the stale reference is
				// cleared before the swap.
				if (transform.childCount == 0)
				{
					currentSelected = null;
				}
				if (currentSelected != null)
				{
					// Swap: the current occupant moves to the dragged item's original parent and
					// old index, and that zone records it as selected.
					currentSelected.transform.SetParent(_d.parentToReturn);
					currentSelected.transform.SetSiblingIndex(_d.lastSiblingIndex);
					_d.parentToReturn.GetComponent<CDropZone>().currentSelected = currentSelected;
				}
			}
			currentSelected = _d;
			_d.parentToReturn = transform;
		}
	}

	public void OnPointerEnter(PointerEventData _eventData)
	{
		if (_eventData.pointerDrag == null) { return; }
		if (!_limit)
		{
			CDraggable _d = _eventData.pointerDrag.GetComponent<CDraggable>();
			_d.ChangePlaceHolderParent(transform);
			_d.placeHolderParent = this;
		}
	}

	public void OnPointerExit(PointerEventData _eventData)
	{
		if (_eventData.pointerDrag == null) { return; }
		if (!_limit)
		{
			CDraggable _d = _eventData.pointerDrag.GetComponent<CDraggable>();
			// Recorded before the placeholder is moved out of this zone.
			_lastSibling = _d.placeHolder.transform.GetSiblingIndex();
			_d.ChangePlaceHolderParent(CPlaceHolderDropZone._instance.transform);
			_d.placeHolderParent = _d.parentToReturn.GetComponent<CDropZone>();
		}
	}
}

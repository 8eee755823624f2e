/*
 * Lets a UI item be dragged between CDropZone parents. On begin drag it records its parent and
 * index, leaves an empty placeholder of its own preferred size in its slot, and moves itself under
 * the CDragAndDropCanvas instance so it is drawn outside any layout. While dragging it follows the
 * pointer and slides the placeholder to the index matching the pointer's x within the
 * placeholder's current zone. CDropZone pointer events move the placeholder between zones, and
 * OnDrop changes parentToReturn. On end drag the item returns to parentToReturn, takes the
 * placeholder's index or the zone's recorded _lastSibling, and the placeholder is destroyed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CDraggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	#region public vars
	public Transform parentToReturn;
	public CDropZone placeHolderParent;
	public GameObject placeHolder;
	public int lastSiblingIndex;
	public Image childImage;
	#endregion

	#region private vars
	[SerializeField] private bool _useLabel;
	[SerializeField] private Text _labelText;
	protected LayoutElement _layOutElement;
	private int _id;
	private GameObject _label;
	private Camera _camera;
	protected Animator anim;
	#endregion

	void Awake()
	{
		anim = GetComponent<Animator>();
		_layOutElement = GetComponent<LayoutElement>();
		// Awake needs at least one child for this image, and a second child when _useLabel is set.
		childImage = transform.GetChild(0).GetComponent<Image>();
		if (_useLabel)
		{
			_label = transform.GetChild(1).gameObject;
		}
		// The camera of the canvas above is used in OnDrag to turn the pointer's screen position
		// into a world position.
		_camera = GetComponentInParent<CanvasScaler>().GetComponent<Canvas>().worldCamera;
	}

	public virtual void OnBeginDrag(PointerEventData _eventData)
	{
		if (_useLabel)
		{
			_label.SetActive(true);
		}
		// CDropZone.OnDrop reads this index to put a swapped-out item into this item's old slot.
		lastSiblingIndex = transform.GetSiblingIndex();
		CreatePlaceHolder(transform.parent);
		// The placeholder takes the item's index, so the gap stays where the item was once the
		// item leaves the parent below.
		placeHolder.transform.SetSiblingIndex(transform.GetSiblingIndex());
		parentToReturn = transform.parent;
		placeHolderParent = parentToReturn.GetComponent<CDropZone>();
		transform.SetParent(CDragAndDropCanvas._instance.transform);
		// With raycasts off, the pointer reaches the drop zones under the dragged item, so their
		// enter, exit and drop handlers fire.
		GetComponent<CanvasGroup>().blocksRaycasts = false;
		if (anim != null)
		{
			anim.SetTrigger("drag");
		}
	}

	public void OnDrag(PointerEventData _eventData)
	{
		//calculate the draggable's movement position
		float zAxis = transform.position.z;
		Vector3 updatedPos = _camera.ScreenToWorldPoint(_eventData.position);
		// Keeps the item's own depth; only x and y follow the pointer.
		updatedPos.z = zAxis;
		transform.position = updatedPos;

		//rearrange the place holder
		if (placeHolder != null)
		{
			// Defaults to the end when the pointer is right of every child.
			int newSiblingIndex = placeHolderParent.transform.childCount;
			for (int i = 0; i < placeHolderParent.transform.childCount; i++)
			{
				if (transform.position.x < placeHolderParent.transform.GetChild(i).position.x)
				{
					newSiblingIndex = i;
					// The placeholder is itself one of the counted children, so indexes after it
					// shift down once it moves. Example: children [A, P, B, C] with the pointer
					// left of C gives 3, then 2, and the result is [A, B, P, C].
					if (placeHolder.transform.GetSiblingIndex() < newSiblingIndex)
					{
						newSiblingIndex--;
					}
					break;
				}
			}
			placeHolder.transform.SetSiblingIndex(newSiblingIndex);
		}
	}

	public virtual void OnEndDrag(PointerEventData _eventData)
	{
		if (_useLabel)
		{
			_label.SetActive(false);
		}
		transform.SetParent(parentToReturn);
		//check if the placeholder left the placeholder zone and is the only child of its new parent, or lies in the item's zone
		if (placeHolder.transform.parent.name != "PlaceHolderDropZone" && (placeHolder.transform.parent.childCount == 1 || placeHolder.transform.parent == parentToReturn))
		{
			// Reached when the placeholder sits in a real zone, either alone there or back in the
			// return parent; the item takes its index.
			transform.SetSiblingIndex(placeHolder.transform.GetSiblingIndex());
			// An emptied pickup zone is destroyed, since the placeholder holds no CDraggable.
			if (placeHolderParent.isPickupZone && placeHolderParent.GetComponentInChildren<CDraggable>() == null)
			{
				Destroy(placeHolderParent.gameObject);
				placeHolderParent = parentToReturn.GetComponent<CDropZone>();
			}
		}
		else
		{
			// Otherwise the item goes to the index its return zone recorded when the pointer last
			// left it.
			transform.SetSiblingIndex(parentToReturn.GetComponent<CDropZone>()._lastSibling);
		}
		GetComponent<CanvasGroup>().blocksRaycasts = true;
		// The placeholder is destroyed only after its index has been read above.
		DestroyPlaceHolder();
		if (anim != null)
		{
			anim.SetTrigger("reset");
		}
	}

	/// <summary>
	/// Zero flexible size keeps a layout group from stretching the placeholder beyond the item's
	/// preferred size. Needs the item's LayoutElement from Awake.
	/// </summary>
	public void CreatePlaceHolder(Transform pParent)
	{
		placeHolder = new GameObject();
		placeHolder.transform.SetParent(pParent);
		LayoutElement placeHolderLayout = placeHolder.AddComponent<LayoutElement>();
		placeHolderLayout.preferredWidth = _layOutElement.preferredWidth;
		placeHolderLayout.preferredHeight = _layOutElement.preferredHeight;
		placeHolderLayout.flexibleWidth = 0;
		placeHolderLayout.flexibleHeight = 0;
	}

	public void ChangePlaceHolderParent(Transform pParent)
	{
		if (placeHolder != null)
		{
			placeHolder.transform.SetParent(pParent);
		}
	}

	public void DestroyPlaceHolder()
	{
		Destroy(placeHolder);
	}

	public void SetLabelText(string pText)
	{
		_labelText.text = pText;
	}
}

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>Scrolled row of page icons whose selected one is centred and highlighted; disabled, it cannot scroll.</summary>
public class ScrollControl : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public RectTransform Content;

    [SerializeField] private ScrollRect _scroll;
    [SerializeField] private Sprite _normalSprite;
    [SerializeField] private Sprite _selectedSprite;
    // Below this speed (canvas units per second) the scroll counts as stopped.
    [SerializeField] private float _stopSpeed = 100;
    [SerializeField] private UnityEvent _onScrollStop;

    private int _selected;
    private bool _released;

    void OnEnable()
    {
        _scroll.enabled = true;
    }

    void OnDisable()
    {
        _scroll.enabled = false;
    }

    public void Select(int aIndex)
    {
        _selected = aIndex;
        for (int i = 0; i < Content.childCount; i++)
        {
            Content.GetChild(i).GetComponent<Image>().sprite = i == aIndex ? _selectedSprite : _normalSprite;
        }
        if (Content.childCount > 1)
        {
            _scroll.horizontalNormalizedPosition = (float)aIndex / (Content.childCount - 1);
        }
    }

    public int GetCurrentSelected()
    {
        return _selected;
    }

    public void OnBeginDrag(PointerEventData aData)
    {
        _released = false;
    }

    public void OnEndDrag(PointerEventData aData)
    {
        _released = true;
    }

    // Once a drag has ended and the scroll settled, the icon at the centre is selected and the stop event fires.
    void Update()
    {
        if (!_released || _scroll.velocity.magnitude > _stopSpeed)
        {
            return;
        }
        _released = false;

        // The icon nearest the view's centre.
        float tCentre = _scroll.transform.position.x;
        int tNearest = 0;
        for (int i = 1; i < Content.childCount; i++)
        {
            if (Mathf.Abs(Content.GetChild(i).position.x - tCentre) < Mathf.Abs(Content.GetChild(tNearest).position.x - tCentre))
            {
                tNearest = i;
            }
        }
        Select(tNearest);
        _onScrollStop.Invoke();
    }
}

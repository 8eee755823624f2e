/*
 * A slot that holds an item id and remembers whether the manager's checks ever found it wrong or
 * right. Entering or leaving the slot during a drag sets or clears the dragged item's target,
 * which the item uses on release. On a drop into an occupied slot, the occupant is destroyed if
 * the dragged item is a fresh copy. Otherwise the occupant moves to the dragged item's last
 * parent, so the two swap places.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CDropZone2 : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler {

    [SerializeField]
    private int _id;
    bool _tried;
    bool _correct;

    public void SetId(int pId) {
        _id = pId;
    }

    public int GetId() {
        return _id;
    }

    public bool HasTried() {
        return _tried;
    }

    public void Tried() {
        _tried = true;
    }

    private void Start() {
        _tried = false;
    }

    public bool WasCorrect() {
        return _correct;
    }

    public void SetCorrect() {
        _correct = true;
    }

    public void OnDrop(PointerEventData _eventData) {
        if (transform.childCount > 0) {
            if (_eventData.pointerDrag == null)
                return;

            if (_eventData.pointerDrag.GetComponent<CSpawnedItem>()._isSpawning) {         
                Destroy(transform.GetChild(0).gameObject);
            } else {
                transform.GetChild(0).GetComponent<CSpawnedItem>()._lastParent = _eventData.pointerDrag.GetComponent<CSpawnedItem>()._lastParent;
                transform.GetChild(0).transform.SetParent(_eventData.pointerDrag.GetComponent<CSpawnedItem>()._lastParent);
            }
        }
    }

    public void OnPointerEnter(PointerEventData _eventData) {
        if (_eventData.pointerDrag == null)
            return;
        
        CSpawnedItem d = _eventData.pointerDrag.GetComponent<CSpawnedItem>();
        d.SetTarget(transform);
    }

    public void OnPointerExit(PointerEventData _eventData) {
        if (_eventData.pointerDrag == null)
            return;
        
        CSpawnedItem d = _eventData.pointerDrag.GetComponent<CSpawnedItem>();
        d.SetTarget(null);
    }
}

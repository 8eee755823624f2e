/*
 * A draggable copy handed out by CDNDSpawner; a copy that has never been placed still counts as
 * spawning. While dragged it sits under the shared drag canvas, follows the pointer and ignores
 * raycasts. On release it moves into the slot that set it as target, or is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CSpawnedItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

    [SerializeField]
    private int _id;
    private Transform _target;
    private Image _childImage;

    public Transform _lastParent;

    public bool _isSpawning = true;

    void Start() {
        _childImage = transform.GetChild(0).GetComponent<Image>();
    }

    public void SetId(int pId) {
        _id = pId;
    }

    public int GetId() {
        return _id;
    }

    public void SetTarget(Transform pTarget) {
        _target = pTarget;
    }

    public void OnBeginDrag(PointerEventData _eventData) {
        GetComponentInChildren<Image>().SetNativeSize();
        CDragAndDropGame2._instance.SetRaycastTargets(false);

        if (_isSpawning) {
            // Starting to drag a fresh copy asks its spawner for a replacement. This must run
            // before the SetParent below, while the parent is still the spawner.
            transform.parent.GetComponent<CDNDSpawner>().Spawn();
            _childImage.color = new Vector4(_childImage.color.r, _childImage.color.g, _childImage.color.b, 1f);
        }

        transform.SetParent(CDragAndDropCanvas._instance.transform);
        GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    public void OnDrag(PointerEventData _eventData) {
        transform.position = Camera.main.ScreenToWorldPoint(_eventData.position);
    }

    public void OnEndDrag(PointerEventData _eventData) {
        if (_target != null) {
            transform.SetParent(_target);
            _lastParent = _target;
            _isSpawning = false;
            GetComponent<CanvasGroup>().blocksRaycasts = true;
            _target = null;
        } else {
            Destroy(this.gameObject);
        }
        CDragAndDropGame2._instance.SetRaycastTargets(true);
    }
}

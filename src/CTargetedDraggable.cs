/*
 * Tracks one draggable image: SetData gives it a target zone, a sprite and a size, and IsInTarget
 * checks the zone it is currently parented under. Two flags record whether it has been tried and
 * whether it was judged correct.
 */
using UnityEngine;
using UnityEngine.UI;

public class CTargetedDraggable : MonoBehaviour {
    [SerializeField]
    private Image _image;

    private CDropZone _targetDrop;

    private RectTransform _transform;
    private LayoutElement _layoutElement;

    private bool _tried;
    private bool _correct;

    private CDragAndDropGame1 _gameManager;

    void Awake() {
        _transform = transform as RectTransform;
        _layoutElement = GetComponent<LayoutElement>();
    }

    /// <summary>
    /// Uses the RectTransform and LayoutElement cached in Awake, so Awake must have run first; it
    /// resets the tried flag but leaves the correct flag as it was.
    /// </summary>
    public void SetData(CDropZone aTarget, Sprite aImage, Vector2 aSize) {
        _targetDrop = aTarget;
        _image.sprite = aImage;
        _layoutElement.preferredHeight = aSize.y;
        _layoutElement.preferredWidth = aSize.x;
        _transform.sizeDelta = aSize;
        _tried = false;
        _gameManager = GameManager.Inst as CDragAndDropGame1;
    }

    public bool IsInTarget() {
        var dropParent = transform.parent.GetComponent<CDropZone>();
        // With a target, the item must sit directly under that zone; with no target, it counts as
        // placed only when its parent is not a zone the game manager recognises.
        return _targetDrop != null ? dropParent == _targetDrop : !_gameManager.IsDropZone(dropParent);
    }

    public bool HasTried() {
        return _tried;
    }

    public void Tried() {
        _tried = true;
    }

    public bool WasCorrect() {
        return _correct;
    }

    public void SetCorrect() {
        _correct = true;
    }

    public void Clear() {
        // Destroys the target zone together with the item.
        if (_targetDrop != null) Destroy(_targetDrop.gameObject);
        Destroy(gameObject);
    }
}

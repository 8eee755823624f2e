/*
 * Keeps a draggable copy of its sprite as a child. Spawn runs at Start and again whenever a copy
 * starts being dragged; it clones the prefab, shows the sprite and passes on this spawner's id.
 */
using UnityEngine;
using UnityEngine.UI;


public class CDNDSpawner : MonoBehaviour {
    [SerializeField]
    private GameObject _itemPref;
    public Sprite sprite;
    [SerializeField]
    private int _id;

    private void Start() {
        Spawn();
    }

    public void Spawn() {
        GameObject temp = Instantiate(_itemPref, transform, false);
        temp.GetComponent<CanvasGroup>().blocksRaycasts = true;
        temp.GetComponentInChildren<Image>().sprite = sprite;
        temp.GetComponent<CSpawnedItem>().SetId(_id);
    }

    public void SetId(int pId) {
        _id = pId;
    }

    public int GetId() {
        return _id;
    }
}

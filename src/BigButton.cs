/*
 * Swaps an Image's sprite to PressedSprite while a pointer is held down on it, and back to its
 * starting sprite on release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BigButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    private Sprite OriginalSprite;
    public Sprite PressedSprite;

    private Image image;

	// Use this for initialization
	void Start () {
        // Start caches the Image and its first sprite, which OnPointerUp restores.
        image = GetComponent<Image>();
        OriginalSprite = image.sprite;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        image.sprite = PressedSprite;
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        image.sprite = OriginalSprite;
    }
}

/*
 * An answer tile whose text and look are set from outside: Highlight swaps in the selected sprite
 * with a tint, and Restore returns the sprite and color captured in Start.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MultipleChoiceOption : MonoBehaviour {
    public TextMeshProUGUI TextHolder;
    private Image image;
    private Color originalColor;
    public Sprite SelectedSprite;
    private Sprite OriginalSprite;

    private string text;
    public string Text {
        get {
            return text;
        }
        set {
            // The setter writes both the displayed text and the cached copy that the getter
            // returns.
            TextHolder.text = value;
            text = value;
        }
    }

    void Start()
    {
        image = GetComponent<Image>();
        OriginalSprite = image.sprite;
        originalColor = image.color;
    }

    public void Highlight(Color aColor) {
        image.sprite = SelectedSprite;
        image.color = aColor;
    }

    public void Restore() {
        image.sprite = OriginalSprite;
        image.color = originalColor;
    }
}

/*
 * Shows a drop slot's text and tints its Image with the right or wrong colour, then back to the
 * colour captured in Start.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DNDGDrop : MonoBehaviour {
    [SerializeField]
    private Color _rightColor = Color.green;

    [SerializeField]
    private Color _wrongColor = Color.red;

    private Color _regularColor;

    private Image image;

    /// <summary>
    /// The game compares this with the dropped option's Index to grade the slot.
    /// </summary>
    public int Answer;
    public TextMeshProUGUI Text;

    void Start() {
        image = GetComponent<Image>();
        _regularColor = image.color;
    }

    public void SetContent(string content) {
        Text.text = content;
    }

    public void Correct() {
        image.color = _rightColor;
    }

    public void Wrong() {
        image.color = _wrongColor;
    }

    public void Restore() {
        image.color = _regularColor;
    }
}

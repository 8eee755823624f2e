/*
 * A tab button that stores its index, colour and owning element. When pressed, it asks the owner
 * to show its image, and it dims itself by multiplying its colour by _offTint.
 */
using RhoTools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CTabSprite : MonoBehaviour {
	[SerializeField] TextMeshProUGUI _text;
	[SerializeField] Image _image;

	int _index;
	
	[SerializeField] Color _offTint = Color.gray;

	CTabbedSpriteElement _parent;

	Color _color;

	public void SetText(string aText, int aIndex, Color aColor, CTabbedSpriteElement aParent) {
		_index = aIndex;
		_parent = aParent;
		_text.text = aText;
		_image.color = aColor;
		_color = aColor;
	}

	public void Action() {
		_parent.Show(_index);
	}

	public void SetOff(bool aValue) {
		_image.color = _color * (aValue ? _offTint : Color.white);
	}
}

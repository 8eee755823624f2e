/*
 * Shows one image with a grid of tab buttons beneath it, and each tab swaps in its own image.
 * SetText collects the child button nodes, requests the main image into slot 0 and each button's
 * image into the slot after it, and creates a CTabSprite per button. A shared flag array calls
 * OnDone once every request has answered or been skipped. OnDone sizes the element and the grid,
 * then shows the main image.
 */
using System.Collections.Generic;
using HtmlAgilityPack;
using UnityEngine;
using UnityEngine.UI;
using Api.Utils;

public class CTabbedSpriteElement : TextElement {
	[SerializeField] Image _image;

	[SerializeField] private GridLayoutGroup _buttonsGrid;

	[SerializeField] CTabSprite _buttonPref;

	Sprite[] _sprites;

	CTabSprite[] _buttons;

	int _curIndex;

	public override void SetText(HtmlNode aNode, XMLInterpreter aInterpreter) {
		DoneLoading = false;
		
		List<HtmlNode> tButtons = new List<HtmlNode>();
		
		foreach (var node in aNode.ChildNodes) {
			if (node.Name == "button") {
				tButtons.Add(node);
			}
		}

		// Slot 0 holds the main src image, and button k (counted from 1) uses slot k, so
		// _buttons[k-1] pairs with _sprites[k].
		_sprites = new Sprite[tButtons.Count + 1];

		bool[] tDone = new bool[_sprites.Length];
		
		var tAttr = aNode.Attributes["src"];

		if (tAttr != null) {
			GlobalValues.GetImage(tAttr.Value, (aSprite) => {
			
				_sprites[0] = aSprite;
			
				tDone[0] = true;

				// Whichever callback finishes last triggers OnDone.
				if (ListUtils.AllTrue(tDone)) {
					OnDone();
				}
			
			});
		} else {
			tDone[0] = true;
		}

		int tInd = 1;

		_buttons = new CTabSprite[tButtons.Count];
		
		foreach (HtmlNode node in tButtons) {
			// Copied on each pass so every callback writes its own slot.
			int tButtonIndex = tInd;
			
			CTabSprite tButton = Instantiate(_buttonPref, _buttonsGrid.transform, false);

			tAttr = node.Attributes["src"];

			if (tAttr != null) {
				GlobalValues.GetImage(tAttr.Value, (aSprite) => {
			
					_sprites[tButtonIndex] = aSprite;

					tDone[tButtonIndex] = true;

					if (ListUtils.AllTrue(tDone)) {
						OnDone();
					}
			
				});
			} else {
				tDone[tButtonIndex] = true;
			}
			
			
			tAttr = node.Attributes["color"];
			// Cyan is used when the node has no color attribute.
			Color tColor = Color.cyan;
			if (tAttr != null) {
				ColorUtility.TryParseHtmlString(tAttr.Value, out tColor);
			}

			tButton.SetText(node.InnerText, tButtonIndex, tColor, this);
			_buttons[tButtonIndex - 1] = tButton;
			tInd++;
		}

		// Covers the case where no image needed loading, so no callback will call OnDone.
		if (ListUtils.AllTrue(tDone)) {
			OnDone();
		}
	}

	void OnDone() {
		
		DoneLoading = true;
		
		// Each cell takes half the element's width, which gives two buttons per row.
		_buttonsGrid.cellSize = new Vector2(_transform.rect.width * 0.5f, _buttonsGrid.cellSize.y);
		// Buttons sit two per row, so the grid height counts half the buttons, rounded up: an odd
		// last button has a row of its own.
		int tCount = (_buttons.Length + 1) / 2; 
		float tHeightDifference = (_buttonsGrid.cellSize.y + _buttonsGrid.spacing.y) * tCount
		                          - _buttonsGrid.spacing.y;

		float tWidth = _transform.rect.width;

		// The display width is capped by the screen height in canvas units and then by the
		// narrowest tab image, whose aspect ratio sets the image height; the main image in slot 0
		// is not measured. For example, an 800 width with a 400x200 tab image gives width 400,
		// ratio 2 and an image height of 200 above the grid.
		if (Screen.height/_canvas.scaleFactor < tWidth) {
			tWidth = Screen.height/_canvas.scaleFactor;
		}
		float tRatio = -1;
		for(int i = 1; i < _sprites.Length; i++){
			Sprite sp = _sprites[i];
			if(sp != null){
				if(sp.rect.width < tWidth){
					tWidth = sp.rect.width;
					tRatio = sp.rect.width / sp.rect.height;
				} else if(tRatio < 0){
					tRatio = sp.rect.width / sp.rect.height;
				}
			}
		}
		// With no tab images loaded, the ratio falls back to 1, which gives a square area.
		if(tRatio <= 0){
			tRatio = 1;
		}
		
		
		_transform.sizeDelta = new Vector2(_transform.sizeDelta.x, tWidth/tRatio + tHeightDifference);
		
		var tTrans = (RectTransform)_image.transform;

		// Lifts the image by the grid height so the buttons fit underneath it.
		tTrans.offsetMin = new Vector2(0, tHeightDifference);
		
		tTrans = (RectTransform)_buttonsGrid.transform;
		
		tTrans.sizeDelta = new Vector2(0, tHeightDifference);
		
		LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform.parent);

		Show(0);
	}
	
	/// <summary>
	/// Pressing the tab that is already showing toggles back to the main image at index 0, so
	/// pressing tab 2 twice shows _sprites[2] and then _sprites[0]. At index 0 every button is lit;
	/// otherwise only the chosen one is lit and the rest are dimmed.
	/// </summary>
	public void Show(int aIndex) {
		if (_curIndex == aIndex) {
			_curIndex = 0;
		} else {
			_curIndex = aIndex;
		}
		
		_image.sprite = _sprites[_curIndex];

		if (_curIndex == 0) {
			for (int i = 0; i < _buttons.Length; i++) {
				_buttons[i].SetOff(false);
			}
		} else {
			for (int i = 0; i < _curIndex - 1; i++) {
				_buttons[i].SetOff(true);
			}
			_buttons[_curIndex - 1].SetOff(false);
			for (int i = _curIndex; i < _buttons.Length; i++) {
				_buttons[i].SetOff(true);
			}
		}
	}
}

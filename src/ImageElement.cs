/*
 * Displays one image from a node's src attribute and opens it full screen with its alt text when
 * clicked. SetText starts the load one frame later. OnLoadImage then sizes the element to the
 * image's aspect ratio, hides the zoom button for small or missing images, hides the loading
 * indicator and marks the element done.
 */
using HtmlAgilityPack;
using UnityEngine;
using UnityEngine.UI;

public class ImageElement : TextElement {

	[SerializeField] protected Image _image;
	
	[SerializeField] AspectRatioFitter _fitter;

	[SerializeField] GameObject _loading;
	[SerializeField] GameObject _zoomButton;
	[SerializeField] private float heightDifference = 100;

	[SerializeField] private float _minHeightForZoom = 400;
	
	[SerializeField] private float _minWidthForZoom = 300;

	string _altText;

	protected override void Start() {
		_loading.SetActive(true);		
		base.Start();
	}

	public override void SetText(HtmlNode aNode, XMLInterpreter aInterpreter) {
		ContentType = Type.Image;
		Content = aNode.Attributes["src"].Value;
		DoneLoading = false;

		GlobalValues.ExecuteNextFrame(() => {
			StartCoroutine(GlobalValues.GetImageRoutine(Content, OnLoadImage));
		});
		var tAtt = aNode.Attributes["alt"];

		if (tAtt != null) {
			_altText = tAtt.Value;
		} else {
			_altText = string.Empty;
		}
	}
	
	protected virtual void OnLoadImage(Sprite aSprite) {
		if (_image == null) {return;}
		_image.sprite = aSprite;

		if (_image.sprite != null) {
			float tRatio = _image.sprite.rect.width / _image.sprite.rect.height;
			// The width is the element width, capped by the screen height in canvas units and by
			// the image's own width so that small images are not enlarged; the height follows the
			// ratio. On a tall screen, a 600x300 sprite in an 800-wide element gets width 600 and
			// height 300.
			float tWidth = _transform.rect.width;
			
			if (Screen.height/_canvas.scaleFactor < tWidth) {
				tWidth = Screen.height/_canvas.scaleFactor;
			}

			if (_image.sprite.rect.width < tWidth) {
				tWidth = _image.sprite.rect.width;
			}
			
			_transform.sizeDelta = new Vector2(_transform.sizeDelta.x, tWidth / tRatio);

			// If the result is taller than the screen, it is shortened by heightDifference once.
			if (_transform.sizeDelta.y > Screen.height) {
				_transform.sizeDelta = new Vector2(_transform.sizeDelta.x, _transform.sizeDelta.y-heightDifference);
			}
			
			_fitter.aspectRatio = tRatio;
			LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform.parent);

			// The zoom button is hidden for images under _minHeightForZoom tall or under
			// _minWidthForZoom wide, which default to 400 and 300.
			if (_image.sprite.rect.height < _minHeightForZoom || _image.sprite.rect.width < _minWidthForZoom) {
				if (_zoomButton != null) {
					_zoomButton.SetActive(false);
				}
			}
			
		} else {
			_image.sprite = GlobalValues.MissingImage;
            
            if (_zoomButton != null) {
                _zoomButton.SetActive(false);
            }
		}
		
		_loading.SetActive(false);
		DoneLoading = true;
	}

	public virtual void OnClick() {
        if(_container != null){
            _container.FullscreenImage(_image.sprite, _altText, null);
        }
	}

	protected override void OnDestroy() {
		base.OnDestroy();
	}
}

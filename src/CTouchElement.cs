/*
 * Shows an image with hotspot buttons over it; each hotspot either opens its own image full screen
 * or plays and stops an audio clip. SetText runs the base image load, reads each button node into
 * a SubButton, and starts loading its image and clip. When the base image arrives, OnLoadImage
 * creates one Button per SubButton, anchors it over the image, wires it to ShowImage and adds the
 * touch tutorial to the first one. Update resets the audio icons once playback ends.
 */
using RhoTools.Audio;
using UnityEngine;
using UnityEngine.UI;
using HtmlAgilityPack;
using Object = UnityEngine.Object;

public class CTouchElement : ImageElement {
	
	public const string BUTTON = "button";
	public const string AUDIO_BUTTON = "audiobutton";

	const string POSX = "x";
	const string POSY = "y";
	const string WIDTH = "width";
	const string HEIGHT = "height";
	const string TEXT = "text";
	const string AUDIO = "audio";
	

	[SerializeField] Button _buttonPref;

	[SerializeField] GameObject _touchTutorial;

	/// <summary>
	/// Data for one hotspot. Audio hotspots play audioclip instead of showing image, and img is the
	/// created button's Image, which is set only in OnLoadImage.
	/// </summary>
	class SubButton {
		public Sprite image;
		public Rect position;
		public string text;
		public AudioClip audioclip;
		public Image img;
		public bool isAudio;
	}
	
	private SubButton[] _buttons;

	[SerializeField] private Sprite _audioPlayImg;
	[SerializeField] private Sprite _audioStopImg;

	private AudioSource _audioSource;

	/// <summary>
	/// Set while a clip started from a hotspot is playing, so Update resets the icons only once
	/// after that clip ends.
	/// </summary>
	private bool aButtonWasPlaying = false;

	public override void SetText(HtmlNode aNode, XMLInterpreter aInterpreter) {

		base.SetText(aNode, aInterpreter);

		DoneLoading = false;
		
		// The leading .// selects the button nodes inside this node only.
		var tButtonNodes = aNode.SelectNodes(".//button");

		if (tButtonNodes != null) {
			_buttons = new SubButton[tButtonNodes.Count];

			int tInd = 0;
			
			var tFlags = new bool[tButtonNodes.Count];
			
			foreach (var node in tButtonNodes) {
				HtmlAttribute tAttr = node.Attributes[TEXT];

				string tText = string.Empty;

				if (tAttr != null) {
					tText = tAttr.Value;
				}
				
				var tButton = new SubButton {
					text = tText,
					position = GetPosition(node)
				};

				int tButtonInd = tInd;
				
				// An empty inner HTML marks an audio-only hotspot. Otherwise the inner HTML is the
				// image source, and the loading image stands in until it arrives.
				tButton.isAudio = string.IsNullOrEmpty(node.InnerHtml);
				if (!tButton.isAudio) {
					tButton.image = GlobalValues.Inst._loadingImage;
					StartCoroutine(
						GlobalValues.GetImageRoutine(node.InnerHtml,
						(aSprite) => {
                            tButton.image = aSprite;
							// If the full-screen viewer is open on this hotspot, the newly loaded
							// image replaces it on the next frame. The index check skips this when
							// another hotspot has been opened since.
							if (_container.showingFullscreen) {
								GlobalValues.ExecuteNextFrame(() => {
									if (tButtonInd == currentlyShownImage) {
										_container.FullscreenImage(tButton.image, tButton.text, tButton.audioclip);
									}
								});
								
							}
						}));
				}
				
				tAttr = node.Attributes[AUDIO];
				
				tText = string.Empty;

				if (tAttr != null) {
					tText = tAttr.Value;
				}
				
				if (!string.IsNullOrEmpty(tText)) {
					StartCoroutine(
						GlobalValues.GetAudioRoutine(tText,
						(aAudioClip) => {
							tButton.audioclip = aAudioClip;
						})
					);
				}
				
				_buttons[tInd] = tButton;
				tInd++;
			}
		} else {
			_buttons = new SubButton[0];
		}

		// Set as soon as the loads are started, so hotspot images and clips may still arrive
		// later.
		DoneLoading = true;
	}

	/// <summary>
	/// Reads x, y, width and height as integers; a missing or unparsable attribute leaves that
	/// value at 0.
	/// </summary>
	Rect GetPosition(HtmlNode tNode) {
		var x = tNode.Attributes[POSX];

		int tPosX = default;

		if (x != null) {
			int.TryParse(x.Value, out tPosX);
		}
		
		var y = tNode.Attributes[POSY];
		
		int tPosY = default;
		
		if (y != null) {
			int.TryParse(y.Value, out tPosY);
		}

		var width = tNode.Attributes[WIDTH];
		
		int tWidth = default;
		
		if (width != null) {
			int.TryParse(width.Value, out tWidth);
		}

		var height = tNode.Attributes[HEIGHT];
		
		int tHeight = default;
		
		if (height != null) {
			int.TryParse(height.Value, out tHeight);
		}

		return new Rect(tPosX, tPosY, tWidth, tHeight);
	}

	protected override void OnLoadImage(Sprite aSprite) {
		// Handles a load that finishes after the object is gone: the sprite's texture is destroyed
		// instead of being shown.
		if (gameObject == null) {
			if (aSprite != null) {
				Destroy(aSprite.texture);
			}
			return;
		}
		
		base.OnLoadImage(aSprite);

		bool tFirst = false;

		for (int i = 0; i < _buttons.Length; i++) {
			int tInd = i;
			SubButton tSubButton = _buttons[i];
			
			// The buttons are children of the base image, so they scale and move with it.
			Button tButton = Instantiate(_buttonPref, _image.transform, false);
			
			AnchorImageToParent((RectTransform)tButton.transform, _image.sprite, tSubButton.position);
			
			tButton.onClick.AddListener(
				() => {
					ShowImage(tInd);
				});

			tSubButton.img = tButton.GetComponent<Image>();

			// Only the first hotspot gets the tutorial hint.
			if (!tFirst) {
				Instantiate(_touchTutorial, tButton.transform, false);
				tFirst = true;
			}

			if (tSubButton.isAudio) {
				tSubButton.img.sprite = _audioPlayImg;
				tSubButton.img.preserveAspect = true;
				tSubButton.img.color = Color.white;
			}
		}
	}

	void Update() {
		if (_audioSource != null) {
			if (_buttons.Length > 0) {
				if (!_audioSource.isPlaying && aButtonWasPlaying) {
					foreach (SubButton button in _buttons) {
						if (button.isAudio) button.img.sprite = _audioPlayImg;
					}

					aButtonWasPlaying = false;
				}
			}
		}
	}

	/// <summary>
	/// Index of the hotspot last opened full screen, or -1 before any; the image load callbacks
	/// compare against it.
	/// </summary>
	private int currentlyShownImage = -1;

	/// <summary>
	/// Tapping the element itself does nothing; only the hotspots react.
	/// </summary>
	public override void OnClick() {
		
	}

	public void ShowImage(int aIndex) {
		SubButton tSubButton = _buttons[aIndex];

		if (!tSubButton.isAudio) {
			currentlyShownImage = aIndex;
            
            if(_container != null){
                _container.FullscreenImage(tSubButton.image, tSubButton.text, tSubButton.audioclip);
            }
			
		} else {
			// If nothing is playing, this resets every audio icon, starts this clip and shows the
			// stop icon. If a clip is playing, it stops it and starts this clip only when the
			// playing clip was a different one, so tapping the playing hotspot again just stops
			// it.
			if (_audioSource == null || !_audioSource.isPlaying) {
				foreach (SubButton button in _buttons) {
					if (button.isAudio) button.img.sprite = _audioPlayImg;
				}
				
				_audioSource = AudioManager.PlayFX(tSubButton.audioclip);
				tSubButton.img.sprite = _audioStopImg;	
				
				aButtonWasPlaying = true;
			} else {
				_audioSource.Stop();
				tSubButton.img.sprite = _audioPlayImg;
				if (_audioSource.clip != tSubButton.audioclip) {
					foreach (SubButton button in _buttons) {
						if (button.isAudio) button.img.sprite = _audioPlayImg;
					}
				
					_audioSource = AudioManager.PlayFX(tSubButton.audioclip);
					tSubButton.img.sprite = _audioStopImg;
					
					aButtonWasPlaying = true;
				}
			}
		}
	}

	/// <summary>
	/// Converts a pixel rectangle centred on (x, y), with y counted from the top, into normalised
	/// anchors. On a 1000x500 sprite, x=250, y=100, width 100 and height 50 give a centre of (0.25,
	/// 0.8) and a half-size of (0.05, 0.05), so the anchors run from (0.2, 0.75) to (0.3, 0.85).
	/// </summary>
	public static void AnchorImageToParent(RectTransform aChild, Sprite aImageParent, Rect aPosition) {
		Vector2 tAnchor = aPosition.position;
		
		tAnchor.x /= aImageParent.rect.width;
		
		tAnchor.y = (aImageParent.rect.height - tAnchor.y)/aImageParent.rect.height;

		Vector2 tSize = new Vector2(aPosition.width/aImageParent.rect.width,
			aPosition.height /aImageParent.rect.height);

		aChild.anchorMax = tAnchor + tSize * 0.5f;
		aChild.anchorMin = tAnchor - tSize * 0.5f;

		// Zero offsets make the button fill exactly the anchored area.
		aChild.offsetMax = Vector2.zero;
		aChild.offsetMin = Vector2.zero;

	}
}

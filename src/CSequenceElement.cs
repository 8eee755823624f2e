/*
 * Shows a sequence of images that the reader scrubs through, either with a slider or by turning a
 * wheel, and cross-fades between neighbouring frames. SetText reads the comma-separated image list
 * and starts loading. GetImagesRoutine fetches the images one at a time, places one pointer marker
 * per image along the bar, and calls DoneLoadingSequence when the last image arrives. Update also
 * polls the sprite array and finishes loading once every slot is filled. After loading, SetValue
 * maps a 0–1 position to two frames, OnPointerUp snaps the slider and recolours the pointers, and
 * in wheel mode WheelUpdateImage drives both every frame.
 */
using DG.Tweening;
using HtmlAgilityPack;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CSequenceElement : TextElement {
	/// <summary>
	/// Attribute holding the comma-separated image sources; each entry becomes one frame and one
	/// pointer.
	/// </summary>
	public const string IMAGE_LIST = "images";
	/// <summary>
	/// Attribute that, when it reads true in any letter case, keeps the pointers before the current
	/// one marked as selected.
	/// </summary>
	public const string CUMULATIVE = "cumulative";

	[Header("Sequence")]
	[SerializeField] Image _top;
	[SerializeField] Image _bottom;
	[SerializeField] GameObject _loading;

	[Header("Pointers")]
	[SerializeField] Sprite _pointerSprite;
	[SerializeField] Sprite _pointerSpriteSelected;
	[SerializeField] Image _pointerPref;
	[SerializeField] Transform _pointersRoot;

	[Header("Slider")]
	[SerializeField] Slider _slider;
	
	[Header("Wheel")]
	[SerializeField] private Wheel wheel;

	[SerializeField] private bool _usesWheel;
	Sprite[] _sprites;
	int _loaded = 0;

	[SerializeField] float _heightFactor = 140;
	[SerializeField] float _barHeight = 20;

	//slider
	Image[] _pointers;
	int _activePointer;
	bool _cumulative;

	/// <summary>
	/// _sprites.Length is read here for the wheel's stop count, so SetText has to have allocated
	/// the array first.
	/// </summary>
	protected override void Start() {
		_loading.SetActive(true);
		wheel.DiscreteStates = _sprites.Length;
		_activePointer = 0;
		DoneLoading = false;
		base.Start();
	}

	public void Update() {
		if (_usesWheel && DoneLoading) {
			WheelUpdateImage();
		}
		// Fallback completion check: it counts the filled slots every frame and finishes loading
		// when none is null.
		if (!DoneLoading) {
			int tDone = 0;
			foreach (Sprite sp in _sprites) {
				if (sp != null) {tDone++;}
			}
			if (tDone == _sprites.Length) {
				DoneLoadingSequence();
			}
		}
	}

	/// <summary>
	/// Shows the first frame, syncs the slider and pointers to it, grows the element by
	/// _heightFactor and hides the loading indicator.
	/// </summary>
	void DoneLoadingSequence() {
		SetValue(0);
		OnPointerUp();
		AdjustHeight();
		_loading.SetActive(false);
		DoneLoading = true;
	}
	
	public override void SetText(HtmlNode aNode, XMLInterpreter aInterpreter) {
		DoneLoading = false;
		string[] tSprites = aNode.Attributes[IMAGE_LIST].Value.Split(new char[]{','});
		_sprites = new Sprite[tSprites.Length];
		_pointers = new Image[tSprites.Length];
		var tCumulAtt = aNode.Attributes[CUMULATIVE];
		if (tCumulAtt != null) {
			_cumulative = tCumulAtt.Value.ToLower() == "true";
		} else {
			_cumulative = false;
		}

		StartCoroutine(GetImagesRoutine(tSprites));
	}

	/// <summary>
	/// Index of the next image to fetch. Each load callback advances it, and GetImagesRoutine reads
	/// it to pick both the source and the array slots.
	/// </summary>
	int tLoaded = 0;
	
	/// <summary>
	/// Loads images one after another. Each completed load fills its slot and then starts a new run
	/// of this routine for the next index, so tLoaded names the image in flight.
	/// </summary>
	private System.Collections.IEnumerator GetImagesRoutine(string[] tSprites){
		if(tLoaded < tSprites.Length) {
			StartCoroutine(
				GlobalValues.GetImageRoutine(tSprites[tLoaded], (aSprite) => {
					_sprites[tLoaded] = aSprite;
					if (_sprites[tLoaded] == null) {
						_sprites[tLoaded] = GlobalValues.MissingImage;
					}
					Image tPointer = Instantiate(_pointerPref, _pointersRoot, false);
					tPointer.sprite = _pointerSprite;
					tPointer.SetNativeSize();
					RectTransform tTransform = (RectTransform)tPointer.transform;
					// Spreads the pointers evenly along the bar at mid-height. With 5 images,
					// index 2 gets x = 2/4 = 0.5. Mathf.Max puts a single image at x = 0 instead
					// of dividing by zero.
					Vector2 tPos = Vector2.right * tLoaded/Mathf.Max(tSprites.Length - 1, 1) + Vector2.up * 0.5f;
					tTransform.anchorMin = tPos;
					tTransform.anchorMax = tPos;
					// A zero offset pins the pointer exactly on its anchor point.
					tTransform.anchoredPosition = Vector2.zero;
					_pointers[tLoaded] = tPointer;
					tLoaded++;
					if (tLoaded == tSprites.Length) {
						DoneLoadingSequence();
					} else {
						try {
							StartCoroutine(GetImagesRoutine(tSprites));
						} catch (System.NullReferenceException) {
							StopAllCoroutines();
						}
					}
				})
			);
			yield return null;
		}
	}

	void AdjustHeight() {
		float tWidth;
		float tHeight;

		// Keeps the width and adds _heightFactor to the height: a 300-unit-tall element becomes
		// 440 with the default of 140.
		tWidth = _transform.rect.width;
		tHeight = _transform.rect.height + _heightFactor;

		_transform.sizeDelta = new Vector2(tWidth, tHeight);

		// Rebuilds the parent layout at once so the siblings move to make room in this frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform.parent);
	}
	
	/// <summary>
	/// Clamps aValue to 0–1, then maps it to a fractional frame index. With 5 images and aValue
	/// 0.6, 0.6*4 = 2.4, so _top shows frame 2 fully and _bottom shows frame 3 at alpha 0.4.
	/// </summary>
	public void SetValue(float aValue) {
		if (aValue < 0) {
			aValue = 0;
		} else if (aValue > 1){
			aValue = 1;
		}

		int tCount = _sprites.Length - 1;
		int tTopIndex = Mathf.FloorToInt(aValue * tCount);
		int tBottomIndex = tTopIndex + 1;

		float tBlend = aValue * tCount - tTopIndex;
		
		_top.sprite = _sprites[tTopIndex];
		_top.color = Color.white;

		// At aValue 1 the top index is the last frame, so there is no next frame and _bottom is
		// made fully transparent.
		if (tBottomIndex < _sprites.Length) {
			_bottom.sprite = _sprites[tBottomIndex];
			_bottom.color = new Color(1, 1, 1, tBlend);
		} else {
			_bottom.color = Color.clear;
		}
		
	}

	public void StopPagination() {
		CBook.Inst.StopPagination();
	}

	public void ResumePagination() {
		CBook.Inst.ResumePagination();
	}
	
	/// <summary>
	/// In slider mode this rounds the slider to the nearest frame and writes the snapped value back
	/// to the slider and the image. With 5 images and a slider value of 0.6, 0.6*4 = 2.4 rounds to
	/// 2 and the slider snaps to 0.5.
	/// </summary>
	public void OnPointerUp(){
				
		if (!_usesWheel) {
			int tCountInt = Mathf.RoundToInt(_slider.value * (_sprites.Length - 1));

			for (int i = 0; i < tCountInt; i++) {
				if (_cumulative) {
					_pointers[i].sprite = _pointerSpriteSelected;
				} else {
					_pointers[i].sprite = _pointerSprite;
				}
					
			}
			_pointers[tCountInt].sprite = _pointerSpriteSelected;
							
			for (int i = tCountInt + 1; i < _pointers.Length; i++) {
				_pointers[i].sprite = _pointerSprite;
			}
					
			float tCountFloat = (float)tCountInt/Mathf.Max(_sprites.Length - 1, 1);
			
			_slider.value = tCountFloat;

			SetValue(tCountFloat);
		} else {
			for (int i = 0; i < _activePointer; i++) {
				if (_cumulative) {
					_pointers[i].sprite = _pointerSpriteSelected;
				} else {
					_pointers[i].sprite = _pointerSprite;
				}
			}
			
			_pointers[_activePointer].sprite = _pointerSpriteSelected;
							
			for (int i = _activePointer + 1; i < _pointers.Length; i++) {
				if(_pointers[i] != null)
					_pointers[i].sprite = _pointerSprite;
			}
					
			float tCountFloat = (float) _activePointer/(_sprites.Length - 1);
		}
	}

	/// <summary>
	/// Treats the frames as a closed loop around the wheel. With 4 images and an angle of 405,
	/// Repeat gives 45, 45/360 = 0.125, and 0.125*4 = 0.5, so frames 0 and 1 each show at alpha
	/// 0.5. After the last frame, the modulo wraps the next frame back to 0.
	/// </summary>
	void WheelUpdateImage(){
		
		int tImageCount = _sprites.Length;

		float tScaledAngle = Mathf.Repeat(wheel.GetAngle(), 360)/360;

		int tIndex = Mathf.FloorToInt(tScaledAngle * tImageCount);

		int tIndex2 = (tIndex + 1) % tImageCount;
		
		_bottom.sprite = _sprites[tIndex];
		
		_top.sprite = _sprites[tIndex2];

		float tBlend = tScaledAngle * tImageCount - tIndex;

		var tColor = _top.color;

		tColor.a = tBlend;

		_top.color = tColor;

		tColor = _bottom.color;
		
		tColor.a = 1 - tBlend;

		_bottom.color = tColor;

		// The frame under the wheel becomes the active pointer, and OnPointerUp then recolours the
		// markers to match.
		_activePointer = tIndex;
		
		OnPointerUp();
	}

	protected override void OnDestroy() {
		base.OnDestroy();
	}
}

/*
 * Builds a content page from its XML text and adds a full-screen image viewer with optional audio.
 * Load passes the page text to the XMLInterpreter found on a parent, and on the first page adds a
 * cover chosen by how many images the text holds: one, two, or more than two, in which case the
 * text body is lifted out of the scroll after a frame. The cover calls DoneLoadingCover once its
 * sprites arrive. FullscreenImage and HideFullscreenImage pair a panel show or hide with stopping
 * or resuming the book's pagination, and Update resets the audio button once playback ends.
 */
using UnityEngine;
using UnityEngine.UI;
using RhoTools;
using RhoTools.Audio;
using DoozyUI;
using System.Collections.Generic;
using TMPro;

public class BasicContent : TemplateBase
{
	protected const string ANIMATION = "animation";
	private const string V_IMAGE = "imagenVertical";

	[Header("Basic content")]
	[SerializeField] private RectTransform _textRoot;
    [SerializeField] private UIElement _fullImagePanel;
    [SerializeField] private Image _fullscreenImage;
    [SerializeField] private TextMeshProUGUI _altImgText;
    [SerializeField] private GameObject _altImgSquare;
	[SerializeField] private ScrollReachControl _scrollReachControl;
	[SerializeField] private GameObject _bottomSpace;
    [SerializeField] private CUnitCover _coverPrefab;
    [SerializeField] private CUnitCover _coverTimelapsePrefab;
    
    [Header("Audio")]
    [SerializeField] private GameObject _audioButton;
    [SerializeField] private Sprite _audioPlayImg;
    [SerializeField] private Sprite _audioStopImg;

    private AudioSource _audioSource;
    private AudioClip _audioClip;
    private Image _audioButtonImage;

    /// <summary>
    /// True from FullscreenImage until HideFullscreenImage, and not changed when the viewer is
    /// refused because the page is moving.
    /// </summary>
    public bool showingFullscreen { get; private set; }

	private Vector2 originalSize;

    private RectTransform _altTf;
    private RectTransform _altTextTf;
    /// <summary>
    /// Top plus bottom padding of the alt-text square's HorizontalLayoutGroup, added to the text
    /// height when the square is sized.
    /// </summary>
    private float verticalPadding;


	protected XMLInterpreter _interpreter;

    /// <summary>
    /// The getter reports only the interpreter's state, while writes, including the one from
    /// DoneLoadingCover, go to the base class value.
    /// </summary>
    public override bool DoneLoading 
    { 
        get
        {
            return _interpreter.DoneLoading;
        }

        protected set
        {
            base.DoneLoading = value;
        }
    }

	protected Sprite _horizontalImage;

    protected override void Awake()
    {
		// Load and DoneLoading both depend on this parent interpreter, so the page must sit under
		// one.
		_interpreter = GetComponentInParent<XMLInterpreter>();

        // Activated up front so UIElement Show and Hide calls on the panel work later.
        _fullImagePanel.gameObject.SetActive(true);
        _altTf = _altImgSquare.transform as RectTransform;
        _altTextTf = _altImgText.transform as RectTransform;

        var hLayout = _altTf.GetComponent<HorizontalLayoutGroup>();
        verticalPadding = hLayout.padding.vertical;
		// Captured before any margin change so CalculateStandaloneMargins always starts from the
		// first size.
		originalSize = _textRoot.sizeDelta;

		rebuiltLayoutAlready = false;
        base.Awake();
    }

    public override void ApiUpdate()
    {
        base.ApiUpdate();
    }

    public override void Load(int aPage, CCourse.Page aData, int aProgression)
    {
        base.Load(aPage, aData, aProgression);

		bool applyCover = true;

        if(aPage == 0)
        {
            _tmpTitle.gameObject.SetActive(false);

            List<string> tImages = new List<string>();

            // Fills tImages with the image references found in the page text, and only the count
            // and order are used here.
            CCourseRetriever.GetImages(_data.text, ref tImages);

            if(tImages.Count == 1)
            {
                CUnitCover tCover = Instantiate(_coverPrefab, transform, false);

                StartCoroutine(GlobalValues.GetImageRoutine(tImages[0], (aSprite) =>
                {
                    tCover.SetImage(aSprite, this);
                }));
            }
            else if (tImages.Count == 2)
            {
                CUnitCover tCover = Instantiate(_coverTimelapsePrefab, transform, false);

                List<Sprite> sprites = new List<Sprite>();

                // The second download starts only after the first finishes, so the list order is
                // always first image, then second, as SetImage expects.
                StartCoroutine(GlobalValues.GetImageRoutine(tImages[0], (aSprite) =>
                {
                    sprites.Add(aSprite);
                    StartCoroutine(GlobalValues.GetImageRoutine(tImages[1], (bSprite) =>
                    {
                        sprites.Add(bSprite);

                        tCover.SetImage(sprites, this);
                    }));
                }));
            }
            else if (tImages.Count > 2)
            {
                // More than two images means no cover, and the deferred step below reshapes the
                // text instead.
                applyCover = false;
            }

            // Put last so the full-screen panel draws above the new cover.
            _fullImagePanel.transform.SetAsLastSibling();
        }

        DoneLoading = false;

		_interpreter.ReadText(_data.text, _textRoot, this);

        if(!applyCover)
        {
            // Runs after one more frame, once the text is built. GetComponentsInChildren includes
            // _textRoot itself, so index 2 is the third RectTransform in its subtree, which is
            // moved under this page, stretched to fill it with a 72-unit bottom offset, and drawn
            // above the other children.
            GlobalValues.ExecuteNextFrame( () =>
            {
                var tTextRoot = _textRoot.transform.GetComponentsInChildren<RectTransform>()[2];

                tTextRoot.parent = transform;
                tTextRoot.anchorMin = new Vector2(0, 0);
                tTextRoot.anchorMax = new Vector2(1, 1);
                tTextRoot.offsetMax = new Vector2(0, 0);
                tTextRoot.offsetMin = new Vector2(0, 72);
                tTextRoot.SetAsLastSibling();

                _tmpTitle.gameObject.SetActive(false);

                _fullImagePanel.transform.SetAsLastSibling();
            }, 1);
        }

		// Added after ReadText so the spacer ends up below the built text.
		Instantiate(_bottomSpace, _textRoot, false);
    }

    public override void OnShow()
    {
        base.OnShow();

		// The bottom shadow shows only when the text overflows and the scroll has not reached the
		// end.
		if(_scrollReachControl.Contained)
		{
			HideBottomShadow();
		}
		else if(!_scrollReachControl.Bottom)
		{
			ShowBottomShadow();
		}
		else if(_scrollReachControl.Bottom)
		{
			HideBottomShadow();
		}
    }

    public override void OnScreenSizeChange()
    {
        base.OnScreenSizeChange();
    }

    public void DoneLoadingCover()
    {
        DoneLoading = true;
    }

	public void CalculateStandaloneMargins()
	{
		// Example with whole numbers: original width 1000, screen width 1920 and a 10 percent
		// margin give 1000 - 192 = 808, and the height stays the same.
		_textRoot.sizeDelta = new Vector2(originalSize.x - Screen.width * GlobalValues.Inst._standaloneMarginPercent / 100, originalSize.y);
	}

    public void FullscreenImage(Sprite aSprite, string aAltText, AudioClip aAudio = null)
    {
        // Refused while a page is sliding or settling, so a tap during a swipe cannot open it.
        if( CBook.Inst.PageIsMoving() )
        {
            return;
        }

        _altImgText.text = aAltText;

        if(aAltText != string.Empty)
        {
            _altImgSquare.SetActive(true);
        }
        else
        {
            _altImgSquare.SetActive(false);
        }
        
        // Uses the text's current height, so with 120 units of text and 20 of padding the square
        // becomes 140 high.
        _altTf.sizeDelta = new Vector2(_altTf.sizeDelta.x, _altTextTf.sizeDelta.y + verticalPadding);
        
        _fullscreenImage.sprite = aSprite;

        _fullImagePanel.Show(false);

        // The button shows only when a clip is given, and the clip is kept for AudioButtonTouch.
        _audioButton.SetActive(aAudio != null);
        _audioButtonImage = _audioButton.GetComponent<Image>();
        _audioClip = aAudio;

        showingFullscreen = true;

        CBook.Inst.StopPagination();
    }

    public void HideFullscreenImage()
    {
        if(_audioSource != null)
        {
            _audioSource.Stop();
        }

        showingFullscreen = false;

        _fullImagePanel.Hide(false);
        CBook.Inst.ResumePagination();
    }

    /// <summary>
    /// Checks every frame, so once a clip finishes the button goes back to the play sprite without
    /// a touch.
    /// </summary>
    void Update()
    {
        if(_audioSource != null && !_audioSource.isPlaying)
        {
            ResetAudioButton();
        }
    }

    /// <summary>
    /// Starts the stored clip through AudioManager.PlayFX and keeps the returned source when
    /// nothing is playing, and otherwise stops it, swapping the icon to match.
    /// </summary>
    public void AudioButtonTouch()
    {
        if(_audioSource == null || ! _audioSource.isPlaying)
        {
            _audioSource = AudioManager.PlayFX(_audioClip);
            _audioButtonImage.sprite = _audioStopImg;
        }
        else
        {
            _audioSource.Stop();
            _audioButtonImage.sprite = _audioPlayImg;
        }
    }

    public void ResetAudioButton()
    {
        if(_audioSource != null)
        {
            _audioSource.Stop();

            // The sprite is assigned only when it differs, since Update calls this every frame
            // after playback ends.
            if (_audioButtonImage.sprite != _audioPlayImg)
            {
                _audioButtonImage.sprite = _audioPlayImg;
            }
        }
    }

	public override void RebuildLayout()
	{
		if(!rebuiltLayoutAlready)
		{
			//Se descoloca la página si se le fuerza la reconstruccioń de layout
			base.RebuildLayout();
			LayoutRebuilder.ForceRebuildLayoutImmediate(_textRoot);
			rebuiltLayoutAlready = true;
		}
	}

    /// <summary>
    /// Leaving the page stops any clip still playing from the viewer.
    /// </summary>
    public override void OnLeave()
    {
        base.OnLeave();
        ResetAudioButton();
    }
}

/*
 * Runs the help panel, the vocabulary panel and the check of which menu buttons may appear, as one
 * scene-wide instance reached through Inst. Awake publishes the instance and copies every entry's
 * tag into a static list, and Start subscribes to screen size changes and switches both panels on
 * so they can be shown later. Opening either panel stops the book's pagination through CBook.Inst
 * so swipes cannot turn the page underneath, and closing it resumes pagination. The vocabulary
 * panel is shown and hidden one frame late through GlobalValues.ExecuteNextFrame, while the help
 * panel changes at once.
 */
using System;
using TMPro;
using UnityEngine;
using DoozyUI;

public class ActivityButtons : MonoBehaviour
{
	/// <summary>
	/// One serialized menu entry. The tag is the key that GetButtonData matches, onlyTeacher limits
	/// the entry to teacher mode, and title is the fallback heading used by ShowHelp.
	/// </summary>
	[Serializable]
	public class ButtonData
	{
		public Type type;
		public string tag;
		public bool onlyTeacher;
        public bool autoShow;
        public string title;
	}

	/// <summary>
	/// Set in Awake, so it is null until that has run, and the last instance to wake replaces any
	/// earlier one.
	/// </summary>
	public static ActivityButtons Inst { get; private set;}

    public enum Type
    {
        Dialogue,
        PopupText
    }

    private const string CHARS = "characters";
    private const string TEXTS = "texts";
    private const string COLORS = "colors";
    public const string HELP = "help";
    private const string AUDIO = "audio";
    private const string BACKGROUND = "background";

    [Header("Help panel")]
	[SerializeField] private UIElement _helpElement;
    [SerializeField] private TextMeshProUGUI _helpTitle;
    [SerializeField] private TextMeshProUGUI _helpText;
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private GameObject _audioButton;

    [Header("Vocabulary")]
    [SerializeField] private CDNDExercise _vocabulary;
    [SerializeField] private UIElement _vocabUI;
    [SerializeField] private string _vocabularyTitle;

    [Header("Menu")]
	[SerializeField] private ButtonData[] _buttonData;

    /// <summary>
    /// Same order as _buttonData. GetTagList returns this array itself, so callers share it, and it
    /// is null until Awake has run.
    /// </summary>
    private static string[] _taglist;

	private void Awake()
	{
		Inst = this;

		_taglist = new string[_buttonData.Length];
		for(int i = 0; i < _buttonData.Length; ++i)
		{
			_taglist[i] = _buttonData[i].tag;
		}
	}

    private void Start()
    {
        MobileEvents.AddOnScreenSizeChange(OnScreenSizeChange);

		// Called once by hand so the first layout gets the same handling as a later resize.
		OnScreenSizeChange();
		// Switched on here so the panels' UIElement Show and Hide calls have an active object to
		// work on.
		_helpElement.gameObject.SetActive(true);
        _vocabUI.gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        MobileEvents.RemoveOnScreenSizeChange(OnScreenSizeChange);
    }

    private void OnScreenSizeChange()
	{
		// Every resize resumes pagination, even while a panel is open, and vocabulary data is
		// rebuilt only while that panel is visible.
		CBook.Inst.ResumePagination();

        if(_vocabUI.isVisible)
        {
            _vocabulary.ReloadData();
        }
	}

	/// <summary>
	/// Linear search in array order, so with duplicate tags the first entry wins, and null means no
	/// entry matched.
	/// </summary>
	private ButtonData GetButtonData(string aTag)
	{
		for(int i = 0; i < _buttonData.Length; ++i)
		{
			var data = _buttonData[i];
			if(data.tag == aTag)
			{
				return data;
			}
		}

        print("ButtonData is null");

		return null;
	}

	public static string[] GetTagList()
	{
		return _taglist;
	}

	/// <summary>
	/// Teacher-only entries pass only while GlobalValues.TeacherMode is set, and all other matched
	/// entries always pass.
	/// </summary>
	public bool CanUseButton(string aTag)
	{
		var buttonData = GetButtonData(aTag);
		// A tag that no entry matches gets no button.
		return buttonData != null && (!buttonData.onlyTeacher || GlobalValues.TeacherMode);
	}

    public void CalculateStandaloneMargins()
    {
        
    }

	/// <summary>
	/// The entry's type is used as the tag to look up the button entry, and both body and title go
	/// through XMLInterpreter.ReplaceLinks before display.
	/// </summary>
	public void ShowHelp(CCourse.ExtraContent aData)
    {
        _helpText.text = XMLInterpreter.ReplaceLinks(aData.text);

		var buttonData = GetButtonData(aData.type);
            
		_helpTitle.text = XMLInterpreter.ReplaceLinks(aData.title);

		// An empty title, or one equal to this fixed title, is replaced by the configured title of
		// the matching entry.
		if(aData.title == string.Empty || aData.title == "Guía docente")
		{
			_helpTitle.text = buttonData.title;
		}

        _helpElement.Show(false);
        CBook.Inst.StopPagination();
    }

    public void HideHelp()
    {
        CBook.Inst.ResumePagination();
		// Hide runs only when the panel is active and visible, so a second call does nothing,
		// although pagination is still resumed.
		if(_helpElement.gameObject.activeSelf && _helpElement.isVisible)
		{
			_helpElement.Hide(false);
		}
    }

    public void PlayAudio()
    {
        _audioSource.Play();
    }

    /// <summary>
    /// Finds the TextMeshPro link under the given point using the parent canvas's camera, rebuilds
    /// its id from the first linkIdLength characters, and opens it as a URL when the id is not
    /// empty.
    /// </summary>
    private void Link(Vector3 aPos)
    {
        var linkIndex = TMP_TextUtilities.FindIntersectingLink(_helpText, aPos, GetComponentInParent<Canvas>().worldCamera);

        if (linkIndex >= 0)
        {
            var linkInfo = _helpText.textInfo.linkInfo[linkIndex];

            string linkId = "";
            for (int i = 0; i < linkInfo.linkIdLength; ++i) linkId += linkInfo.linkID[i];

            if (linkId.Length > 0)
                Application.OpenURL(linkId);
        }
    }

    public void ShowVocabulary(Vocabulary.BaseData aData)
    {
        CBook.Inst.StopPagination();

        aData.Title = _vocabularyTitle;
        // Example: clause "noun" and description "a word" give "noun\na word", one line each.
        var desc = aData.Clause + "\n" + aData.Description;
        _vocabulary.SetData(aData.Text, desc, aData.Audio, aData.extra.ToArray());
        // The panel appears on the next frame, after SetData has run on this one.
        GlobalValues.ExecuteNextFrame(() => {
            _vocabUI.Show(false);
        });
    }

    public void HideVocabulary()
    {
        CBook.Inst.ResumePagination();

        // The check runs now but the hide runs on the next frame, while pagination resumes at
        // once.
        if(_vocabUI.gameObject.activeSelf && _vocabUI.isVisible)
        {
            GlobalValues.ExecuteNextFrame(() => {
                _vocabUI.Hide(false);
            });
        }
        
    }
}

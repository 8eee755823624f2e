/*
 * Runs a fill-in-the-blank vocabulary exercise. SetData stores the word, its sentence and the
 * extra words, and starts loading the optional audio. ReloadData then clears the old items, blanks
 * every match of the word in the sentence, and creates one draggable per shuffled word, all sized
 * to the largest. Update polls the drop zone each frame: a dropped item whose text equals the
 * zone's text marks the exercise solved, and any other item is sent back among the options.
 * OnEnable rebuilds, so data set while the object is hidden is applied once it is shown.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CollectionExtensions;
using TMPro;
using UnityEngine;

/// <summary>Vocabulary exercise: the word, blanked out of its sentence, is dragged back in among the extra words.</summary>
public class CDNDExercise : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it holds the instance that ran Awake last.
    /// </summary>
    public static CDNDExercise Inst { get; private set; }

    [SerializeField] private TextMeshProUGUI _sentence;
    [SerializeField] private CTextDropZone _dropZone;
    [SerializeField] private RectTransform _options;
    [SerializeField] private CTextDraggable _itemPrefab;
    [SerializeField] private Vector2 _itemPadding = new Vector2(40, 20);
    [SerializeField] private TextMeshProUGUI _feedback;
    [SerializeField] private string _rightText = "¡Muy bien!";
    [SerializeField] private string _wrongText = "Inténtalo otra vez";
    [SerializeField] private AudioSource _audio;

    private string _word;
    private string _description;
    private string[] _extra;
    /// <summary>
    /// Stops Update from checking again once the right word is in place; each rebuild clears it.
    /// </summary>
    private bool _solved;

    void Awake()
    {
        Inst = this;
    }

    void OnEnable()
    {
        ReloadData();
    }

    public void SetData(string aText, string aDescription, string aAudio, string[] aExtra)
    {
        _word = aText;
        _description = aDescription;
        _extra = aExtra;

        // The old clip is cleared and the player hidden first. An empty aAudio, or a load that
        // returns null, then leaves the player hidden rather than showing the previous word's
        // audio.
        _audio.clip = null;
        _audio.gameObject.SetActive(false);
        if (!string.IsNullOrEmpty(aAudio))
        {
            // The coroutine runs on GlobalValues, so disabling this object before the clip arrives
            // does not stop it.
            GlobalValues.Inst.StartCoroutine(GlobalValues.GetAudioRoutine(aAudio, (aClip) =>
            {
                _audio.clip = aClip;
                _audio.gameObject.SetActive(aClip != null);
            }));
        }

        ReloadData();
    }

    // Builds the exercise anew; only while shown, since the items size themselves on creation.
    public void ReloadData()
    {
        // _word stays null until SetData has run, so OnEnable on a fresh exercise builds nothing.
        if (_word == null || !gameObject.activeInHierarchy)
        {
            return;
        }

        foreach (Transform tChild in _options)
        {
            Destroy(tChild.gameObject);
        }
        foreach (Transform tChild in _dropZone.transform)
        {
            Destroy(tChild.gameObject);
        }
        _solved = false;
        _feedback.text = string.Empty;
        // Regex.Escape makes the word match literally, and every case-insensitive match is
        // replaced; with the word "casa", "Casa y casa" becomes "_____ y _____".
        _sentence.text = Regex.Replace(_description, Regex.Escape(_word), "_____", RegexOptions.IgnoreCase);
        // The zone keeps the right answer, which Update compares against each dropped item.
        _dropZone.SetText(_word);

        List<string> tWords = new List<string>(_extra);
        tWords.Add(_word);
        tWords.ShuffleInPlace();

        // Every item, and the blank, takes the size of the largest word.
        List<CTextDraggable> tItems = new List<CTextDraggable>();
        Vector2 tSize = Vector2.zero;
        foreach (string tWord in tWords)
        {
            CTextDraggable tItem = Instantiate(_itemPrefab, _options, false);
            tItem.SetText(tWord.Trim());
            // Vector2.Max works per axis, so the width can come from one word and the height from
            // another.
            tSize = Vector2.Max(tSize, new Vector2(tItem.GetWidth(), tItem.GetHeight()));
            tItems.Add(tItem);
        }
        // Example: a largest size of 120x40 plus padding (40, 20) gives 160x60 for every item and
        // for the blank.
        tSize += _itemPadding;
        foreach (CTextDraggable tItem in tItems)
        {
            tItem.SetSize(tSize.x, tSize.y);
        }
        _dropZone.GetRectTransform.sizeDelta = tSize;
    }

    public void ShakeDropzones(bool aShake)
    {
        _dropZone.Shake(aShake);
    }

    // A word dropped in the blank is checked: the right one stays, a wrong one goes back.
    void Update()
    {
        CTextDraggable tItem = _dropZone.GetComponentInChildren<CTextDraggable>();
        if (_solved || tItem == null)
        {
            return;
        }
        // Exact text comparison between the dropped item and the text stored in the zone.
        _solved = tItem.ItemText == _dropZone.ItemText;
        _feedback.text = _solved ? _rightText : _wrongText;
        if (!_solved)
        {
            // Moving the wrong item back to _options empties the zone, so the next frame finds no
            // child and waits for another drop.
            tItem.transform.SetParent(_options, false);
        }
    }
}

/*
 * Runs a word-fill minigame: each card shows an image and a text, and the player spells the card's
 * word by pressing shuffled letter keys into a row of slots. LoadDataCoroutine turns the game
 * items into cards, then StartGame builds the pools of slots and keys and deals the first card
 * with CreateGame. Each key press fills a slot and starts CheckEndGame, which scores a complete
 * word, requeues a wrong card and, after two seconds, deals the next card or ends the game.
 * UseClue fills part of the word with locked letters, and Stopped freezes input during the pause
 * between cards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using RhoTools.Audio;
using CollectionExtensions.Sequence;

public class FillGame : GameManager
{
	#region constants
	/// <summary>
	/// Number of letter slots and of keys built by CreateLetters; CreateGame shows one slot per
	/// word letter and fills the remaining keys with random letters.
	/// </summary>
	private const int KEYCOUNT = 16;
	#endregion

	[Serializable]
	public class BaseData
	{
        public string word;
        public string image;
        public string text;
		public Sprite actualImage;
        /// <summary>
        /// Set once the card has been answered wrong; a later correct answer then scores as a retry
        /// instead of a right answer.
        /// </summary>
        public bool retry;
    }

    [Serializable]
	public class Content
	{
		public string title;
		public string description;
		public BaseData[] Items;
	}
	
	[SerializeField]
	private Button _clueButton;
	[SerializeField]
	private TMPro.TextMeshProUGUI _cluesCounter;
	[SerializeField]
	private int _cluesUse = 1;
	[SerializeField]
	private float _cluesFraction = .3f;
	public RectTransform LetterContainer;
    public RectTransform Keyboard;
	public RectTransform KeyboardTop;
    public RectTransform KeyboardBottom;
    public GameObject LetterPrefab;
    public GameObject KeyPrefab;
    public Image Image;
    public TMPro.TextMeshProUGUI Text;

	public BaseData[] Items;
	private BaseData currentCard;
	/// <summary>
	/// _currentCluesUse counts clues spent on the current card and starts at 1 for short words.
	/// </summary>
	private int correctEntries, totalEntries, _currentCluesUse;
	private Sprite defaultImage;

    List<FillKey> keys = new List<FillKey>();
    List<FillLetter> letters = new List<FillLetter>();
	List<BaseData> availableItems = new List<BaseData>();
    /// <summary>
    /// Pool for the decoy keys; it includes Ñ.
    /// </summary>
    string alphabet = "ABCDEFGHIJKLMNÑOPQRSTUVWXYZ";
	private bool _stop;
	/// <summary>
	/// The clue count the current card started with, so only clues beyond it turn a correct answer
	/// into a retry.
	/// </summary>
	private int _currentMinClues;

    protected override void ApiStart()
	{
		// Kept so that cards without a loaded image fall back to the scene's original sprite.
		defaultImage = Image.sprite;

        base.ApiStart();
		GameUI.Inst.SetUIGame(GetComponent<RectTransform>());
    }

	private void CreateLetters()
	{
		if (letters == null || letters.Count < KEYCOUNT)
		{
			for (int i = 0; i < KEYCOUNT; i++)
			{
				var gLetter = Instantiate(LetterPrefab);
				var letter = gLetter.GetComponent<FillLetter>();
				letter.Game = this;
				letters.Add(letter);
				gLetter.transform.SetParent(LetterContainer, false);
			}
		}

		if (keys == null || keys.Count < KEYCOUNT)
		{
			for (int i = 0; i < KEYCOUNT; i++)
			{
				var key = Instantiate(KeyPrefab).GetComponent<FillKey>();                
				key.Game = this;
				keys.Add(key);
				// Even-indexed keys go to the top row and odd ones to the bottom, so the 16 keys
				// form two rows of 8.
				if (i % 2 == 0)
					key.transform.SetParent(KeyboardTop, false);
				else
					key.transform.SetParent(KeyboardBottom, false);
            }
		}
	}

	public override IEnumerator LoadDataCoroutine()
	{
		Items = new BaseData[_data.items.Length];
		for (int i = 0; i < Items.Length; i++)
		{
			CCourse.GameItem tItem = _data.items[i];
			BaseData entry = new BaseData
			{
				word = tItem.title,
				text = tItem.text,
				image = tItem.image
			};
			Items[i] = entry;
			entry.retry = false;
			// Each item waits for its image before the next one is read; the callback stores the
			// sprite on the card.
			yield return GlobalValues.GetImage(entry.image, (aSprite) => entry.actualImage = aSprite);
		}

		availableItems.Clear();
		availableItems.AddRange(Items);

		// The score ceiling counts each card once, even though wrongly answered cards come back
		// later.
		totalEntries = availableItems.Count;

		SetMaxScore(totalEntries);

		correctEntries = 0;

		StartCoroutine(StartGame());
	}

	IEnumerator StartGame()
	{
		yield return new WaitForSeconds(.1f);
		SetState(State.HelpScreen);
		CreateLetters();
		CreateGame();
	}

	protected override void Update()
	{
		base.Update();
		// There is no intro phase here: once the base class moves from the help screen to Start,
		// the same frame moves on to Playing.
		if (_state == State.Start)
		{
			SetState(State.Playing);
			return;
		}
	}

    void InitKey(string letter)
    {
        var key = Instantiate(KeyPrefab).GetComponent<FillKey>();
        key.Game = this;
        keys.Add(key);
        key.Letter = string.Empty + letter;        
    }

    void CreateGame()
    {
		_stop = false;
		_currentCluesUse = 0;
		_clueButton.interactable = true;
        // Cards are dealt from the front of the queue; wrongly answered ones were appended to the
        // back.
        currentCard = availableItems[0];
        availableItems.RemoveAt(0);

        Text.text = currentCard.text;
        if (currentCard.actualImage)
            Image.sprite = currentCard.actualImage;
        else
            Image.sprite = defaultImage;
        var word = currentCard.word;
		// Words of four letters or fewer start with one clue already counted, so with the default
		// single clue the counter reads 0 and UseClue does nothing for them.
		if (word.Length <= 4)
		{
			_currentCluesUse = 1;
		}
		_currentMinClues = _currentCluesUse;
		_cluesCounter.text = (_cluesUse - _currentCluesUse).ToString();

        var list = new List<string>();

        for (int i = 0; i < letters.Count; i++)
        {
            letters[i].Clear();
            // Only the first word.Length slots are shown; the rest are cleared and hidden.
            letters[i].gameObject.SetActive(i < word.Length);
        }

		foreach (var ch in word.ToUpper())
        {
            list.Add(string.Empty + ch);
        }

        // Decoy count: a 5-letter word on 16 keys gets 11 random letters, which may repeat letters
        // of the word.
        for (int i = 0; i < keys.Count - word.Length; i++)
        {
            var ch = alphabet[UnityEngine.Random.Range(0, alphabet.Length)];
            list.Add(string.Empty + ch);
        }

        // Shuffling spreads the word's letters among the decoys before they are written to the
        // keys.
        list.ShuffleInPlace();

        for (int i = 0; i < keys.Count; i++)
        {
            keys[i].Letter = list[i];
        }
	}

	public void KeyClicked(FillKey key)
	{
		// A pressed key goes to the first empty slot in order, so slots fill left to right unless
		// a cleared slot leaves a gap.
		foreach (var letter in letters)
		{
			if (letter.Empty)
			{
				letter.AssignKey(key);
				StartCoroutine(CheckEndGame());
				break;
			}
		}
	}
    
	IEnumerator CheckEndGame()
	{
		// Only the visible slots belong to the word; the check stops while any of them is still
		// empty.
		var activeLetters = letters.FindAll(l => l.gameObject.activeSelf);

		foreach (var letter in activeLetters)
		{
			if (letter.Empty)
				yield break;
		}

		var resultString = string.Empty;
		foreach (var letter in activeLetters)
		{
			// The spelled word is read in slot order and compared with the uppercased card word.
			resultString += letter.AssignedKey.Letter;
		}

        var correct = resultString == currentCard.word.ToUpper();

        if (correct)
		{
			// A correct answer counts as a retry when clues beyond the starting count were used or
			// the card was failed before.
			if (_currentCluesUse > _currentMinClues || currentCard.retry)
				RegisterRetryAnswer();
			else
				RegisterRightAnswer();
			
            correctEntries++;
        }
        else
        {
			RegisterWrongAnswer();
			currentCard.retry = true;
			// A failed card is requeued, so the game only ends once every card has been answered
			// correctly.
			availableItems.Add(currentCard);
        }
        GameUI.Inst.feedbackSystem.ShowCorrectFeedback(correct);

		// Blocks key and slot clicks during the 2 s feedback pause; CreateGame clears the flag for
		// the next card.
		_stop = true;
		yield return new WaitForSeconds(2f);

		if (availableItems.Count > 0)
		{
			CreateGame();			
		}
		else
		{
			SetState(State.EndGame);
		}
	}

	public void UseClue()
	{
		if (_currentCluesUse < _cluesUse)
		{
			_currentCluesUse += 1;
			_cluesCounter.text = (_cluesUse - _currentCluesUse).ToString();
			if (_currentCluesUse >= _cluesUse)
				_clueButton.interactable = false;

			// Each clue fills ceil(length × fraction) letters, one AssignRandomKey call per
			// letter.
			for (int i = Mathf.CeilToInt(currentCard.word.Length * _cluesFraction); i > 0; i--)
				AssignRandomKey();
		}
	}

	/// <summary>
	/// Starts at a random position and walks forward, wrapping at the end, to the first empty slot
	/// whose letter still has an enabled key; that key is placed as a locked hint and completion is
	/// checked. If no slot qualifies, nothing happens.
	/// </summary>
	private void AssignRandomKey()
	{
		//Determining a random letter
		var ptr = UnityEngine.Random.Range(0, currentCard.word.Length);

		//Attempting to assign a key with that letter
		for (int i = 0; i < currentCard.word.Length; i++)
		{
			var letter = letters[ptr];
			if (letter.Empty)
			{
				string letterChar = currentCard.word.ToUpper()[ptr].ToString();
				for (var j = 0; j < keys.Count; j++)
				{
					var key = keys[j];
					if (key.Letter == letterChar && key.Enabled)
					{
						key.Assign(letter, true);
						StartCoroutine(CheckEndGame());
						return;
					}
				}
			}
			ptr += 1;
			if (ptr >= currentCard.word.Length)
				ptr = 0;
		}
	}

	public bool Stopped()
	{
		return _stop;
	}
}

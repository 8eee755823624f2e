/*
 * Sets up a menu button for one minigame of the current unit: its name, stars from the saved score
 * and an icon chosen by game type. Clicking shows a loading animation and, after 1.5 seconds,
 * opens that game's scene.
 */
using UnityEngine;
using TMPro;
using System;

public class GameButton : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _text;
	[SerializeField]
	private UnityEngine.UI.Image[] _stars; 
	[SerializeField]
	private Sprite _emptyStar;
	[SerializeField]
	private Sprite _wholeStar;
	[SerializeField]
	private UnityEngine.UI.Image _gameIcon;
	[SerializeField]
	private GameObject LoadingAnimation;
	[SerializeField, Header("Game specific")]
	private Sprite icoMemory;
	[SerializeField]
	private Sprite icoWordsearch;
	[SerializeField]
	private Sprite icoDragNDrop;
	[SerializeField]
	private Sprite icoTrueFalse;
	[SerializeField]
	private Sprite icoCategory;
	[SerializeField]
	private Sprite icoMultipleChoice;
	[SerializeField]
	private Sprite icoBalloons;
	[SerializeField]
	private Sprite icoPuzzle;
    [SerializeField]
    private Sprite icoCatgame;
    private int _game;

	public void Load(CCourse.Game aGame, int aIndex)
	{
		var gameName = GlobalValues.GetGameName(aGame.type);                                                                // Get minigame name
		int score = CGameSave.Inst.GameScore(GlobalValues.currentUnit.id, GlobalValues.currentUnit.games[aIndex].id);       // Get minigame actual score
		// Clamps the saved score to the number of star images, so a score of 5 with 3 stars lights
		// all 3.
		score = Mathf.Min(score, _stars.Length);

		for (int i = 0; i < score; i++)
			_stars[i].sprite = _wholeStar;                                                                                  // Set stars of score

		// The remaining stars get the empty sprite, so every star is set on each Load.
		for (int i = score; i < _stars.Length; i++)
			_stars[i].sprite = _emptyStar;                                                                                  // Set await stars of score

		_text.text = gameName;
		// Index of the game within the unit, used only when the button is clicked.
		_game = aIndex;

		var button = GetComponent<UnityEngine.UI.Button>();
		if (button != null)
		{
			button.onClick.AddListener(OnClick);
		}

		// Several type strings share one icon; "fill" uses the word-search icon, and an unknown
		// type leaves the icon's current sprite.
		switch (aGame.type)                                                                                                 // Assign icon for minigame
		{
			case "truefalse":
				_gameIcon.sprite = icoTrueFalse;
				break;
			case "fill":
				_gameIcon.sprite = icoWordsearch;
				break;
            case "draganddrop":
            case "dnd1":
            case "dnd2":
                _gameIcon.sprite = icoDragNDrop;
				break;
            case "multiplechoice":
            case "multiplechoice2":
                _gameIcon.sprite = icoMultipleChoice;
				break;
			case "balloons":
				_gameIcon.sprite = icoBalloons;
				break;
			case "cat":
				_gameIcon.sprite = icoCatgame;
				break;
			case "puzzle":
				_gameIcon.sprite = icoPuzzle;
				break;
			case "memory":
				_gameIcon.sprite = icoMemory;
				break;
		}
	}

    private void OnClick()
	{
		LoadingAnimation.SetActive(true);
		_text.text = string.Empty;
		GlobalValues.Portrait();
		// The label is cleared and the loading animation shown at once, while the game index and
		// the scene load wait 1.5 seconds.
		GlobalValues.ExecuteAfterTime
		(
			() =>
			{
				GlobalValues.currentGame = _game;
				// The scene loads only for an index below GamesLength; loadGames makes the game
				// read GlobalValues.GameData instead of its backup JSON.
				if (GlobalValues.currentGame < GlobalValues.GamesLength)                                                   // Execute selected game scene
				{
					GlobalValues.loadGames = true;
					var scene = GlobalValues.GetGameScene(GlobalValues.GameData.type);
					LoadingScreen.LoadActivity(scene);
				}
			},
			1.5f
		);
	}
}

/*
 * A letter key: pressing it hides its letter, disables it and hands it to the game, and Restore
 * brings it back when its slot is cleared.
 */
using UnityEngine;
using TMPro;
using System;
using RhoTools.Audio;

public class FillKey : MonoBehaviour
{		
	[NonSerialized]
	public FillGame Game;
	public TextMeshProUGUI Text;
	[SerializeField]
	private AudioEvent _onClickAudio;

	private string letter = string.Empty;
	public string Letter
	{
		get
		{
			return letter;
		}
		set
		{
			letter = value;
			Text.text = value;
		}
	}

	public bool Enabled { get; private set; }

	public void Restore()
	{
		Enabled = true;
		Text.text = letter;
	}

	void Start()
	{
		Enabled = true;
	}

	public void OnClick()
	{
		// Ignored once the key is used or while the game pauses between cards.
		if (!Enabled || Game.Stopped())
			return;
		
		Enabled = false;
		Text.text = string.Empty;
		Game.KeyClicked(this);
		AudioManager.PlayFX(_onClickAudio);
    }

	public void Assign(FillLetter aLetter, bool fromHint = false)
	{
		if (!Enabled)
			return;

		Enabled = false;
		Text.text = string.Empty;
		aLetter.AssignKey(this, fromHint);
	}
}

/*
 * Routes options-screen actions to GlobalValues and SaveData: volume, font size, font, night mode,
 * logout and saving. The mute buttons are enabled only while master volume is above 0, and the
 * content layout is rebuilt after font changes so the new text sizes take effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : MonoBehaviour
{
	[SerializeField] private Button[] _muteButtons;
	[SerializeField] private RectTransform _content;

	void Start ()
	{
	}

	public void Save()
	{
		SaveData.Save();
	}

	public void OnShow()
	{
		for (int i = 0; i < _muteButtons.Length; ++i)
		{
			_muteButtons[i].interactable = SaveData.Inst.masterVolume > 0;
		}
	}

	public void ToggleGeneralVolume()
	{
		// Deferred through ExecuteNextFrame, so the check reads master volume after this frame's
		// other handlers, such as a MuteButton toggle, have had a chance to change it.
		GlobalValues.ExecuteNextFrame(() => {
			if (SaveData.Inst.masterVolume == 0)
			{
				for (int i = 0; i < _muteButtons.Length; ++i)
				{
					_muteButtons[i].interactable = false;
				}
			}
			else
			{
				for (int i = 0; i < _muteButtons.Length; ++i)
				{
					_muteButtons[i].interactable = true;
				}
			}
		} , 1);
	}

	public void ModFont(int aVal)
	{
		GlobalValues.ModifyFontSize(aVal);
		// The rebuild is deferred so it measures text at the new font size.
		GlobalValues.ExecuteNextFrame(() => { LayoutRebuilder.ForceRebuildLayoutImmediate(_content); }, 1);
	}

	public void ResetFontSize()
	{
		GlobalValues.ResetFontSize();
		GlobalValues.ExecuteNextFrame(() => { LayoutRebuilder.ForceRebuildLayoutImmediate(_content); }, 1);
	}

	public void SetNightMode(bool aVal)
	{
		GlobalValues.SetNightMode(aVal);
	}

	public void SetFont(string aName)
	{
		GlobalValues.SetFont(aName);
		LayoutRebuilder.ForceRebuildLayoutImmediate(_content);
	}

	public void CalculateStandaloneMargins()
	{
		// Each call subtracts the margin again. Example: screen width 1920 with a 5 percent margin
		// takes 96 off the width.
		_content.sizeDelta = new Vector2(_content.sizeDelta.x - Screen.width * GlobalValues.Inst._standaloneMarginPercent / 100f, _content.sizeDelta.y);
	}

	public void Logout()
	{
		GlobalValues.Logout();
	}
}

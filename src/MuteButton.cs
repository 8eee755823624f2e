using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toggles one of four volume channels between 0 and 1 and keeps the button sprite in step with
/// that channel's volume in SaveData.Inst. Update polls the volume every frame, so changes made
/// elsewhere also swap the sprite, and for Music and FX it disables the button while master volume
/// is 0.
/// </summary>
public class MuteButton : MonoBehaviour
{
	private enum Type { Master, Music, FX, Voice }
	[SerializeField] private Type _type;
	[SerializeField] private Sprite _soundImage;
	[SerializeField] private Sprite _muteImage;
	private Image _image;
	private bool _mute;
	private Button _button;


	private float GetVolume ()
	{
		if (_type == Type.Master)
		{
			return SaveData.Inst.masterVolume;
		}
		else if (_type == Type.Music)
		{
			return SaveData.Inst.musicVolume;
		}
		else if (_type == Type.FX)
		{
			return SaveData.Inst.fxVolume;
		}
		else if (_type == Type.Voice)
		{
			return SaveData.Inst.voiceVolume;
		}
		// Any other Type value reads as volume 0, that is, muted.
		return 0;
	}

	void Start ()
	{
		_image = GetComponent<Image>();
		_button = GetComponent<Button>();
		if (GetVolume() == 0)
		{
			_image.sprite = _muteImage;
			_mute = true;
		} else
		{
			_image.sprite = _soundImage;
			_mute = false;
		}
	}

	/// <summary>
	/// Checking _mute first means the sprite is reassigned only when the muted state changes.
	/// </summary>
	void Update()
	{
		if (_mute)
		{
			if (GetVolume() > 0)
			{
				_image.sprite = _soundImage;
				_mute = false;
			}
		} else if (GetVolume() == 0)
		{
			_image.sprite = _muteImage;
			_mute = true;
		}
		if (_type == Type.FX || _type == Type.Music)
		{
			// Interactable is written only when it has to change.
			if (_button.interactable && SaveData.Inst.masterVolume == 0)
			{
				_button.interactable = false;
			} else if( !_button.interactable && SaveData.Inst.masterVolume > 0)
			{
				_button.interactable = true;
			}
		}
	}

	void Mute ()
	{
		if (_type == Type.Master)
		{
			GlobalValues.SetMasterVolume(0);
		}
		else if (_type == Type.Music)
		{
			GlobalValues.SetMusicVolume(0);
		}
		else if (_type == Type.FX)
		{
			GlobalValues.SetFXVolume(0);
		}
		else if (_type == Type.Voice)
		{
			GlobalValues.SetVoiceVolume(0);
		}
		_image.sprite = _muteImage;
		_mute = true;
	}

	void UnMute ()
	{
		if (_type == Type.Master)
		{
			GlobalValues.SetMasterVolume(1);
		}
		else if (_type == Type.Music)
		{
			GlobalValues.SetMusicVolume(1);
		}
		else if (_type == Type.FX)
		{
			GlobalValues.SetFXVolume(1);
		}
		else if (_type == Type.Voice)
		{
			GlobalValues.SetVoiceVolume(1);
		}
		_image.sprite = _soundImage;
		_mute = false;
	}

	/// <summary>
	/// Decided by the stored volume, not _mute: any non-zero volume such as 0.4 mutes, and 0
	/// restores full volume 1, not the earlier level.
	/// </summary>
	public void ToggleMute()
	{
		if (GetVolume() == 0)
		{
			UnMute();
		} else
		{
			Mute();
		}
	}
}

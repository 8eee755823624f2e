/*
 * An answer slot holding the key placed in it; clicking clears it and returns the key, unless a
 * clue placed it, which locks the slot.
 */
using UnityEngine;
using TMPro;

public class FillLetter : MonoBehaviour
{
	public FillGame Game;
	public TextMeshProUGUI Text;

	bool locked = false;

	public FillKey AssignedKey { get; private set; }

	public bool Empty
	{
		get
		{
			return AssignedKey == null;
		}
	}

	public void AssignKey(FillKey key, bool fromHint = false)
	{
		AssignedKey = key;
		Text.text = key.Letter;
		locked = fromHint;
	}

	public void OnClick()
	{
		if (!locked)
			Clear();
	}

	public void Clear()
	{
		if (Empty || Game.Stopped())
			return;

		Text.text = string.Empty;
		AssignedKey.Restore();
		AssignedKey = null;
	}
}

using UnityEngine;

/// <summary>
/// Math helpers: inclusive random ints, angles in [0, 360) and zero padding.
/// </summary>
public static class CMath {

	// Both ends included (card ids run 1..pool length).
	public static int RandInt(int aMin, int aMax)
	{
		return Random.Range(aMin, aMax + 1);
	}

	public static float ClampDeg(float aAngle)
	{
		aAngle %= 360f;
		return aAngle < 0 ? aAngle + 360f : aAngle;
	}

	public static string ZeroFill(int aValue, int aDigits)
	{
		return aValue.ToString().PadLeft(aDigits, '0');
	}
}

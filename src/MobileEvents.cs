using System;

/// <summary>
/// App-wide events of the device: screen size or orientation changes.
/// </summary>
public static class MobileEvents {

	private static Action _onScreenSizeChange;

	public static void AddOnScreenSizeChange(Action aAction)
	{
		_onScreenSizeChange += aAction;
	}

	public static void RemoveOnScreenSizeChange(Action aAction)
	{
		_onScreenSizeChange -= aAction;
	}

	public static void InvokeScreenSizeChange()
	{
		if (_onScreenSizeChange != null)
		{
			_onScreenSizeChange();
		}
	}
}

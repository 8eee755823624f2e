using UnityEngine;

/// <summary>
/// Editor gizmo helpers; labels are drawn only in the editor's scene view, so a build draws nothing.
/// </summary>
public static class CGizmos {

	public static void Label(Vector3 aPosition, string aText)
	{
	}
}

using UnityEngine;

/// <summary>
/// Visibility checks for UI rects, made by projecting their corners through the given camera.
/// </summary>
public static class RendererExtensions
{
	/// <summary>
	/// Returns the number of corners of the rect that are visible by the camera.
	/// </summary>
	/// <returns>The corners visible from.</returns>
	/// <param name="rectTransform">Rect transform.</param>
	/// <param name="camera">Camera.</param>
	private static int CountCornersVisibleFrom(this RectTransform rectTransform, Camera camera)
	{
		Rect screenBounds = new Rect(0f, 0f, Screen.width, Screen.height); // Screen space bounds (assumes camera renders across the entire screen)
		Vector3[] objectCorners = new Vector3[4];
		rectTransform.GetWorldCorners(objectCorners);

		int visibleCorners = 0;
		Vector3 tempScreenSpaceCorner; // Cached
		for (var i = 0; i < objectCorners.Length; i++) // For each world corner position, calculate screen position
		{
			tempScreenSpaceCorner = camera.WorldToScreenPoint(objectCorners[i]); // Transform world space position to screen space
			// Rect.Contains ignores z and excludes the right and top edges, so a corner exactly on
			// those edges counts as not visible.
			if (screenBounds.Contains(tempScreenSpaceCorner)) // Check if the screen position is within the screen bounds (if the position is not visible, it will be outside the bounds)
			{
				visibleCorners++;
			}
		}
		return visibleCorners;
	}

	public static bool IsFullyVisibleFrom(this RectTransform rectTransform, Camera camera)
	{
		return CountCornersVisibleFrom(rectTransform, camera) == 4; // True if all 4 corners are visible
	}

	public static bool IsVisibleFrom(this RectTransform rectTransform, Camera camera)
	{
		// A rect larger than the screen, with all four corners off screen, returns false even
		// though it covers the view.
		return CountCornersVisibleFrom(rectTransform, camera) > 0; // True if at least one corner is visible
	}
}

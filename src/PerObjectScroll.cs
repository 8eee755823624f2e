using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A ScrollRect that snaps vertical scrolling to multiples of one element height, which is the
/// content height divided by the child count. After a drag ends, inertia runs until vertical speed
/// falls under 1200; then inertia is turned off and content.anchoredPosition.y is eased toward the
/// nearest multiple each frame with SmoothDamp. A new drag turns inertia back on and pauses the
/// snapping.
/// </summary>
public class PerObjectScroll : ScrollRect
{

	private float velocityY;
	private bool everMoved;
	private bool slowedDown;
	private bool pointerDown;
	private float LerpTo;

	private void Update()
	{
		if(!slowedDown)
		{
			if (Mathf.Abs(velocity.y) < 1200)
			{
				slowedDown = true;
				// Seeding SmoothDamp with the current speed lets the snap continue the motion
				// without a jump.
				velocityY = velocity.y;
			}
		}
		if (!pointerDown)
		{
			if (slowedDown && everMoved)
			{
				// Inertia is turned off so the built-in movement does not fight SmoothDamp, which
				// keeps its own speed in velocityY.
				inertia = false;
				LerpTo = FindClosest();
				Vector2 pos = content.anchoredPosition;
				pos.y = Mathf.SmoothDamp(pos.y, LerpTo, ref velocityY , 0.2f);
				content.anchoredPosition = pos;
			}
		}
	}

	public void GoToElement(int i)
	{
		Bounds bounds = GetBounds();
		float totalHeight = Mathf.Abs(bounds.max.y - bounds.min.y);
		// Example: content 1000 high with 5 children gives 200 per element, so element 2 is at y
		// 400.
		float elementHeight = totalHeight / getChildrenSize();
		Vector2 v = content.anchoredPosition;
		v.y = i * elementHeight;
		content.anchoredPosition = v;
	}

	private int getChildrenSize()
	{
		return content.transform.childCount;
	}

	private Vector3[] corners = new Vector3[4];
	/// <summary>
	/// Puts the content's corners into the viewport's local space and returns the box around them.
	/// </summary>
	private Bounds GetBounds()
	{
		if (content == null)
			return new Bounds();


		var vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		var vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

		var matrix = viewRect.worldToLocalMatrix;
		content.GetWorldCorners(corners);
		for (int j = 0; j < 4; j++)
		{
			Vector3 v = matrix.MultiplyPoint3x4(corners[j]);
			vMin = Vector3.Min(v, vMin);
			vMax = Vector3.Max(v, vMax);
		}

		var bounds = new Bounds(vMin, Vector3.zero);
		bounds.Encapsulate(vMax);
		return bounds;
	}

	private float getElementHeight()
	{
		Bounds bounds = GetBounds();
		float totalHeight = Mathf.Abs(bounds.max.y - bounds.min.y);
		return totalHeight / getChildrenSize();

	}

	private float FindClosest()
	{
		Bounds bounds = GetBounds();
		float totalHeight = Mathf.Abs(bounds.max.y - bounds.min.y);
		float elementHeight = totalHeight / getChildrenSize();
		// Example: element height 200 and y 450 give 400 below and 600 above; 450 is closer to
		// 400, so 400 is the target. The lower value is kept at or above 0, and the upper one
		// within 0 to the total height.
		float x1 = Mathf.Floor(content.anchoredPosition.y / elementHeight) * elementHeight;
		x1 = Mathf.Clamp(x1, 0, x1);
		float x2 = Mathf.Ceil(content.anchoredPosition.y / elementHeight) * elementHeight;
		x2 = Mathf.Clamp(x2, 0 , totalHeight);
		float closest = x2;
		if(Mathf.Abs(content.anchoredPosition.y - x1) < Mathf.Abs(content.anchoredPosition.y - x2))
		{
			closest = x1;
		}
		return closest;
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);
		pointerDown = false;
		// Release speed seeds the snap, and slowedDown is reset so Update waits for the fling to
		// slow first.
		velocityY = velocity.y;
		everMoved = true;
		slowedDown = false;
	}

	public override void OnBeginDrag(PointerEventData eventData)
	{
		// Inertia is restored before the base call so the release can fling again.
		inertia = true;
		base.OnBeginDrag(eventData);
		pointerDown = true;
	}
}

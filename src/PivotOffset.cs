/*
 * Keeps this object at a point on its parent's renderer bounds, measured from the parent's
 * position in units of the bounds' half-size. It moves only when the parent moves or rescales, and
 * it also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PivotOffset : MonoBehaviour {
	
	[SerializeField]
	private Transform _parent;
	[SerializeField]
	private Vector3 _offset;
	private Vector3 _parentPosition;
	private Vector3 _parentScale;
	
	private Renderer _parentRenderer;
	private Renderer parentRenderer
	{
		get
		{
			if(_parentRenderer == null)
			{
				_parentRenderer = _parent.GetComponent<Renderer>();
			}
			return _parentRenderer;
		}
	}
	
	private void Update()
	{
		if(_parent.position != _parentPosition || _parent.localScale != _parentScale)
		{
			if(parentRenderer == null)
			{
				return;
			}
			// e.g. extents (2,1,1) with offset (1,-1,0) place it 2 to the right of and 1 below the
			// parent position. The cached values are written only after a move, so a missing
			// renderer is retried every frame.
			transform.position = _parent.position + Vector3.Scale(parentRenderer.bounds.extents, _offset);
			_parentScale = _parent.localScale;
			_parentPosition = _parent.position;
		}
	}
}

/*
 * Scales and places this object to fit an orthographic camera's view, with width and height each
 * fitted only when enabled. It re-fits when its scale, the camera's x or y position, the camera
 * size or the screen size differ from the values cached at the last fit. It also re-fits on the
 * screen size change event from MobileEvents.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SpriteToCamera : MonoBehaviour {
	
	[SerializeField]
	private Camera _cam;
	[SerializeField]
	private bool _adjustWidth;
	[SerializeField]
	private bool _adjustHeight;
	[SerializeField]
	private Vector2 _relativeOffset;
	[SerializeField]
	private Vector2 _offset;
	private SpriteRenderer _renderer = null;
	private Vector3 _cachedSize;
	private float _cachedCameraSize;
	private int _cachedScreenWidth;
	private int _cachedScreenHeight;
	
	private void Awake()
	{
		_renderer = GetComponent<SpriteRenderer>();
	}
	
	private void Start()
	{
		MobileEvents.AddOnScreenSizeChange(UpdateSize);
		UpdateSize();
	}

	private void OnDestroy()
	{
		MobileEvents.RemoveOnScreenSizeChange(UpdateSize);
	}
	
	private void Update()
	{
		if(_cam != null)
		{
			// A scale set from outside differs from the cached fitted scale, so the next frame
			// overwrites it.
			if(transform.localScale != _cachedSize ||
			   transform.position.x != _cam.transform.position.x ||
			   transform.position.y != _cam.transform.position.y ||
			   _cachedCameraSize != _cam.orthographicSize ||
			   _cachedScreenWidth != Screen.width ||
			   _cachedScreenHeight != Screen.height)
			{
				UpdateSize();
			}
		}
	}
	
	private void UpdateSize()
	{
		// Without a camera (as Update allows) there is nothing to fit to.
		if(_cam == null)
		{
			return;
		}
		_cachedSize = transform.localScale;
		// Half the visible width in world units: e.g. orthographic size 5 on a 1920x1080 screen
		// gives about 8.89.
		float tScreenWidth = _cam.orthographicSize * Screen.width / Screen.height;
		if(_adjustWidth)
		{
			if(_renderer != null)
			{
				float renderWidth = _renderer.sprite.bounds.extents.x;
				// Sprite extents are half sizes, so this divides half width by half width; e.g.
				// 8.89 over 4.44 gives scale 2, and the sprite spans the full view.
				_cachedSize.x = tScreenWidth/renderWidth;
			}
			else
			{
				// Without a SpriteRenderer the object is taken to be one unit wide, so it needs
				// the full view width, which is twice the half width.
				_cachedSize.x = tScreenWidth * 2;
			}
		}
		if(_adjustHeight)
		{
			if(_renderer != null)
			{
				float renderHeight = _renderer.sprite.bounds.extents.y;
				_cachedSize.y = _cam.orthographicSize/renderHeight;
			}
			else
			{
				// The sprite is half height of screen, so need the double to adjust to the camera size
				_cachedSize.y = _cam.orthographicSize * 2;
			}
		}
		
		transform.localScale = _cachedSize;
		// Relative offsets are in half-view units, e.g. (1,0) moves the object to the right edge;
		// _offset then adds plain world units.
		Vector3 tOffset = new Vector3(_relativeOffset.x * tScreenWidth,
		                              _relativeOffset.y * _cam.orthographicSize) + (Vector3)_offset;
		// Only x and y follow the camera; z is kept so the draw depth does not change.
		transform.position = new Vector3(_cam.transform.position.x, _cam.transform.position.y, transform.position.z) + tOffset;
		
		_cachedCameraSize = _cam.orthographicSize;
		_cachedScreenHeight = Screen.height;
		_cachedScreenWidth = Screen.width;
	}
}

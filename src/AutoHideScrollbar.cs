/*
 * Fades the scroll rect's scrollbar graphics in while the user drags and back out after a release.
 * Awake gathers every Graphic under both scrollbars into one array, stores each one's starting
 * color and a fully transparent copy, and starts them all hidden. The drag callbacks pick a target
 * color set through StartTransition, and Update lerps toward it. After a drag ends, Update waits
 * out a delay before the fade-out runs, and that delay uses the same timer field as the fade.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class AutoHideScrollbar : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	[SerializeField]
	private float _delay = 0.4f;
	[SerializeField]
	private float _fadeTime = 0.5f;
	private ScrollRect _scroll;
	/// <summary>
	/// Original colors, kept in step with _graphics: horizontal scrollbar entries come first, then
	/// the vertical ones, offset by the horizontal count.
	/// </summary>
	private Color[] _colors;
	private Color[] _colorsTransparent;
	private bool _transition;
	private float _time;
	private Graphic[] _graphics;
	private Color[] _from;
	private Color[] _target;
	private bool _delaying;

	private void Awake()
	{
		_scroll = GetComponent<ScrollRect>();
		Graphic[] tHorizontalGraphics;
		if(_scroll.horizontalScrollbar != null)
		{
			tHorizontalGraphics = _scroll.horizontalScrollbar.GetComponentsInChildren<Graphic>();
		}
		else
		{
			tHorizontalGraphics = new Graphic[0];
		}
		Graphic[] tVerticalGraphics;
		if(_scroll.verticalScrollbar != null)
		{
			tVerticalGraphics = _scroll.verticalScrollbar.GetComponentsInChildren<Graphic>();
		}
		else
		{
			tVerticalGraphics = new Graphic[0];
		}
		_graphics = new Graphic[tHorizontalGraphics.Length + tVerticalGraphics.Length];
		
		_colors = new Color[_graphics.Length];
		_colorsTransparent = new Color[_graphics.Length];
		for(int i=0; i<tHorizontalGraphics.Length; i++)
		{
			Graphic tG = tHorizontalGraphics[i];
			Color tC = tG.color;
			_graphics[i] = tG;
			_colors[i] = tC;
			_colorsTransparent[i] = new Color(tC.r, tC.g, tC.b, 0);
		}
		for(int i=0; i<tVerticalGraphics.Length; i++)
		{
			Graphic tG = tVerticalGraphics[i];
			Color tC = tG.color;
			_graphics[tHorizontalGraphics.Length+i] = tG;
			_colors[tHorizontalGraphics.Length+i] = tC;
			_colorsTransparent[tHorizontalGraphics.Length+i] = new Color(tC.r, tC.g, tC.b, 0);
		}
		for(int i=0; i<_graphics.Length; i++)
		{
			_graphics[i].color = _colorsTransparent[i];
		}
		_transition = false;
		_delaying = false;
	}
	
	public void OnBeginDrag( PointerEventData data )
	{
		StartTransition( _colors );
	}
	
	public void OnEndDrag( PointerEventData data )
	{
		StartTransition( _colorsTransparent );
		// StartTransition has just reset the timer to 0, so the delay counts up from zero; e.g.
		// with _delay 0.4 the fade-out begins after about 0.4 seconds.
		_delaying = true;
	}
	
	private void Update()
	{
		if(_delaying)
		{
			if(_time >= _delay)
			{
				_delaying = false;
				// Resetting the timer makes the fade that follows start at ratio 0.
				_time = 0;
			}
			else
			{
				_time += Time.deltaTime;
			}
			return;
		}
		if(_transition)
		{
			if(_time < _fadeTime)
			{
				// Fraction of the fade done, e.g. 0.25 seconds into a 0.5 second fade gives 0.5,
				// halfway between the start and target colors.
				float tRatio = _time/_fadeTime;
				for(int i=0; i<_graphics.Length; i++)
				{
					_graphics[i].color = Color.Lerp(_from[i], _target[i], tRatio);
				}
				_time += Time.deltaTime;
			}
			else
			{
				for(int i=0; i<_graphics.Length; i++)
				{
					_graphics[i].color = _target[i];
				}
				_transition = false;
			}
		}
	}
	
	private void StartTransition( Color[] aTarget )
	{
		// Starting from the current colors lets a drag that interrupts a fade continue from
		// wherever that fade had reached, without a jump.
		_from = new Color[_graphics.Length];
		for(int i=0; i<_graphics.Length; i++)
		{
			_from[i] = _graphics[i].color;
		}
		_target = aTarget;
		_time = 0;
		_transition = true;
	}
}

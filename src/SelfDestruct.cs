/*
 * Hides or destroys its object after a time limit measured in unscaled time, optionally fading all
 * child graphics out first. OnEnable resets the countdown and, when fading is on, restores full
 * alpha, so re-enabling the object starts over. With _requireStart set, the countdown waits for
 * StartCountdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelfDestruct : MonoBehaviour {

	[SerializeField]
    private float _timeLimit = 5f;
	[SerializeField]
	private bool _requireStart;
	[SerializeField]
	private bool _fade;
	[SerializeField]
	private float _fadeTime;
	[SerializeField]
	private bool destroy;
	private float _time;
	private bool _start;
	private Graphic[] _graphics;
	private bool _fading;
	
	private void Awake()
	{
		_graphics = GetComponentsInChildren<Graphic>();
	}
	
	private void OnEnable()
	{
		_time = 0;
		_start = !_requireStart;
		_fading = false;
		if(_fade)
		{
			for(int i=0; i<_graphics.Length; i++)
			{
				// Set all graphic alpha to full
				Graphic tGraphic = _graphics[i];
				Color tColor = tGraphic.color;
				tColor.a = 1;
				tGraphic.color = tColor;
			}
		}
	}
	
	public void StartCountdown()
	{
		_start = true;
		_fading = false;
	}
	
	private void Update()
	{
		if(_start)
		{
			if(!_fading) // Normal Mode
			{
				if(_time >= _timeLimit)
				{
					if(_fade)
					{
						_time = 0;
						_fading = true;
						// Returning skips the timer increment, so the fade starts from time 0 on
						// the next frame.
						return;
					}
					else
					{
						gameObject.SetActive(false);
						return;
					}
				}
			}
			else // Fade mode
			{
				if(_time < _fadeTime)
				{
					// Linear fade from 1 to 0, e.g. 0.5 seconds into a 2 second fade gives alpha
					// 0.75.
					float tFadeAlpha = 1f - _time/_fadeTime;
					for(int i=0; i<_graphics.Length; i++)
					{
						Graphic tGraphic = _graphics[i];
						Color tColor = tGraphic.color;
						tColor.a = tFadeAlpha;
						tGraphic.color = tColor;
					}
				}
				else
				{
					// Without destroy the object stays active but fully transparent, and the
					// countdown stops.
					if(!destroy)
					{
						for(int i=0; i<_graphics.Length; i++)
						{
							Graphic tGraphic = _graphics[i];
							Color tColor = tGraphic.color;
							tColor.a = 0;
							tGraphic.color = tColor;
							_start = false;
						}
					}
					else
					{
						Destroy(gameObject);
					}
				}
			}
			_time += Time.unscaledDeltaTime;
		}
	}
}

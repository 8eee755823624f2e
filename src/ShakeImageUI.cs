/*
 * Gives timed feedback on an image as a horizontal jitter, a green or red tint, or both, lasting
 * shakeTime seconds. StartFeedback saves the colour and starts the timer, and Update jitters the
 * object each frame until elapsed passes shakeTime. It then restores the saved position and
 * colour. Calling StartFeedback while feedback is running only restarts the timer, so the kind of
 * feedback can't change mid-run.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShakeImageUI : MonoBehaviour {

	//---------------------------------------------------------------Variables

	[SerializeField] private float shakeTime = 0.1f;
	[SerializeField] private float shakeRange = 2f;
	public GameObject go;

	private Image image;
	private Transform tf;
	private Vector3 originalPos;
	private Color originalColor = Color.white;

	bool isFeedbackActive;
	float elapsed;
	bool isShaking;
	
	//-------------------------------------------------------------------Start

	void Start()
	{
		image = go.GetComponent<Image>();
		tf = go.GetComponent<Transform>();
		elapsed = shakeTime * 2;
		isFeedbackActive = false;
	}

	//------------------------------------------------------------------Update

	void Update()
	{
		if (isFeedbackActive)
		{
			if (elapsed <= shakeTime)
			{
				elapsed += Time.deltaTime;
				if (isShaking)
				{
					Shake();
				}
			}
			else // Stop the feedback
			{
				if (isShaking)
				{
					StopShake();
				}
				image.color = originalColor;
            	isFeedbackActive = false;
			}
		}
	}
	
    //-------------------------------------------------StartFeedback Functions

	public void StartFeedback(bool shake, bool changeColor = false, bool correctColor = false)
    {
        if (!isFeedbackActive)
        {
            elapsed = 0;
            isFeedbackActive = true;
            originalColor = image.color;
			if (shake)
			{
				StartShake();
			}
			if (changeColor)
			{
				ChangeColor(correctColor);
			}
        }
		else // If the feedback is active too much time, this reset the elapsed time
		{
			elapsed = 0;
		}
    }
	
    //------------------------------------------------------------Shake Functions

	private void StartShake()
	{
		// The position is saved so StopShake can put the object back exactly where it was.
		originalPos = tf.position;
		isShaking = true;
	}

	private void StopShake()
	{
		isShaking = false;
		tf.position = originalPos;
	}

	public void Shake()
    {
		// Offsets x by a random amount in [-shakeRange/2, shakeRange/2], so a range of 2 gives -1
		// to 1 around the saved position; y and z stay fixed.
		tf.position = new Vector3(originalPos.x + (Random.value * shakeRange - shakeRange / 2), originalPos.y, originalPos.z);
    }

    //----------------------------------------------------Change Color Function
    
	private void ChangeColor(bool correctColor)
	{
		// StartFeedback already saved this colour, so the tint is always undone back to the
		// pre-feedback colour.
		originalColor = image.color;
		if (correctColor)
		{
        	image.color = Color.green;
		}
		else
		{
        	image.color = Color.red;
		}
	}
}

/*
 * A clickable puzzle piece that turns its rotating transforms about z in quarter turns, with
 * position counting turns from 0 to 3. Start applies the stored position at once. ClickRotate
 * ignores clicks while disabled or mid-turn, plays a sound and runs DoRotation, which animates one
 * step and then asks the game manager to check the result.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using RhoTools.Audio;
using UnityEngine.UI;

public class PuzzlePiece : MonoBehaviour
{
	/* Members */

	[SerializeField] bool rotatesClockwise;
	[SerializeField] Transform[] rotatingTransforms;

	[Header("Audio")] 
	[SerializeField] SimpleAudioEvent fx_rotatePiece;
	[SerializeField] SimpleAudioEvent fx_fallPiece;
	[SerializeField] SimpleAudioEvent fx_hitPiece;


	[SerializeField] float rotationTime = 1f;

	Animator anim;
	int position;

	[SerializeField] Image image;
	bool clickEnabled;
	bool isRotating = false;
	AudioSource audiosource;
	
	/* Accessors */
	public int Position { get{ return position; } set{ position = value; } }
	public Image Image { get{ return image; } set{ image = value; } }
	public bool ClickEnabled{ get{return clickEnabled ;} set {clickEnabled = value;} }


	/* Methods */
	void Awake ()
	{
		anim = GetComponent<Animator>();
	}
	
	// Use this for initialization
	void Start ()
	{
		int sign = 1;
		if (rotatesClockwise)
		{
			sign = -1;
		}
		
		// Clockwise pieces use negative angles because a positive Euler z turns counterclockwise;
		// for example, position 2 clockwise gives -180.
		float zRotation = 90 * sign * position;
		Quaternion quat = Quaternion.Euler(new Vector3(0, 0, zRotation));
		
		foreach (Transform rotatingT in rotatingTransforms)
			rotatingT.localRotation = quat;
	}
	
	// Called via event listener
	public void ClickRotate ()
	{
		// Already rotating
		if (isRotating)
			return;
		
		// Not click enabled, return
		if(!clickEnabled)
			return;
		
		// Allow the rotation to start
		isRotating = true;
		
		// Audio
		if (audiosource != null)
			audiosource.Stop ();
		// The returned source is kept so the next effect can stop this one first.
		audiosource = AudioManager.PlayFX(fx_rotatePiece, false);
		
		// Do animation
		StartCoroutine(DoRotation()); 
	}

	public void PlayFallFX()
	{
		if (audiosource != null)
			audiosource.Stop ();
		audiosource = AudioManager.PlayFX(fx_fallPiece, false);
	}

	public void PlayHitFX()
	{
		audiosource.Stop ();
		audiosource = AudioManager.PlayFX(fx_hitPiece, false);
	}
	
	IEnumerator DoRotation()
	{
		int sign = 1;
		if(rotatesClockwise)
		{
			sign = -1;
		}
		
		float currentZRotation = 0f;
		if(position > 0)
		{
			currentZRotation = 90 * sign * position;
		}
		
		// Position 3 becomes 4, so the target is 360 (or -360) and the turn keeps going forward
		// instead of spinning back; position then wraps to 0, which shows the same angle.
		position++;
		float futureZRotation = 90 * sign  * position;
		
		if(position > 3)
		{
			position = 0;
		}

		// The loop can end before t reaches rotationTime, so the exact target angle is set
		// afterwards.
		for(float t = 0; t <= rotationTime; t += Time.deltaTime)
		{
			// Rotation!!
			float rotation = Mathf.Lerp(currentZRotation, futureZRotation, t / rotationTime);
			Quaternion quat = Quaternion.Euler(new Vector3(0, 0, rotation));
			
			foreach (Transform rotatingT in rotatingTransforms)
				rotatingT.localRotation = quat;
			
			yield return null;
		}
		
		
		Quaternion baseRotationQuat = Quaternion.Euler(new Vector3(0, 0, futureZRotation));
		foreach (Transform rotatingT in rotatingTransforms)
			rotatingT.localRotation = baseRotationQuat;
		
		// This runs after the final angle is set and before isRotating clears, so no click can
		// change position during the check.
		PuzzleGameManager.Game.MayCheckResult();
		
		isRotating = false;
	}

	public void AnimateEntry()
	{
		anim.SetTrigger("entry");
	}
}

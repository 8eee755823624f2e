/*
 * Loads a scene by build index in the background while a splash animation plays. The new scene
 * activates only when the animator reaches the state named by _endAnimName or when Skip is called.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour {

	[SerializeField]
	private Animator _animator;
	[SerializeField]
	private int _mainScene = 1;
	[SerializeField]
	private string _endAnimName = "EndAnim";
	private AsyncOperation _operation;
	
	private IEnumerator Start()
	{
		// Start runs up to this yield before the first Update, so _operation exists when Update
		// reads it.
		_operation = SceneManager.LoadSceneAsync(_mainScene);
		_operation.allowSceneActivation = false;
		yield return null;
	}
	
	private void Update()
	{
		if(_animator.GetCurrentAnimatorStateInfo(0).IsName(_endAnimName))
		{
			_operation.allowSceneActivation = true;
		}
	}
	
	public void Skip()
	{
		_operation.allowSceneActivation = true;
	}
}

/*
 * Staggers the startup of a list of objects. Awake deactivates them all, then one coroutine
 * reactivates them one per frame in list order. A second coroutine then sends the named start
 * message to each object, again one per frame, and invokes _onLoad after the last.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class StartSequencer : MonoBehaviour {
	
	[SerializeField]
	private GameObject[] _objects;
    [SerializeField]
    private UnityEvent _onLoad;
    [SerializeField]
	private string _startFunction = "ApiStart";
	
	private void Awake()
	{
		for(int i=0; i<_objects.Length; i++)
		{
			if(_objects[i] != null)
			{
				_objects[i].SetActive(false);
			}
		}
		StartCoroutine( AwakeSequence() );
	}
	
	private IEnumerator AwakeSequence()
	{
		yield return null;
		for(int i=0; i<_objects.Length; i++)
		{
			GameObject tObj = _objects[i];
			if(tObj == null)
			{
				Debug.LogError("The object "+i+" is null");
			}
			else
			{
				tObj.SetActive(true);
			}
			yield return null;
		}
		StartCoroutine( StartSequence() );
	}
	
	private IEnumerator StartSequence()
	{
		yield return null;
		for(int i=0; i<_objects.Length; i++)
		{
			GameObject tObj = _objects[i];
			if(tObj != null)
			{
				// DontRequireReceiver lets objects without that method pass without an error.
				tObj.SendMessage(_startFunction, SendMessageOptions.DontRequireReceiver);
			}
			yield return null;
		}
		
		_onLoad.Invoke();
	}
}

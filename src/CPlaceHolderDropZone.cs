using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Holds placeholders while the pointer is outside every unlimited zone. CDraggable checks for a
/// parent named "PlaceHolderDropZone".
/// </summary>
public class CPlaceHolderDropZone : MonoBehaviour
{
	public static CPlaceHolderDropZone _instance = null;

	void Awake()
	{
		//check if there's an instance of it present AND if the instance is an existing instance , if not , make 'this' instance the _instance of the class.
		//this means that the current instance of the script is sole instance and can't be replicated , you can later call this script as :
		//CPlaceHolderDropZone._instance
		if (_instance == null)
		{
			_instance = this;
		}
		else if (_instance != this)
		{
			Destroy(gameObject);
		}
	}
}

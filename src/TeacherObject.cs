using UnityEngine;

/// <summary>
/// Just a simple script that represents some content should only exist when the App is in teacher mode.
/// </summary>
public class TeacherObject : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        GlobalValues.AddTeacherModeCallback(Callback);
        // Applies the current mode at once, since the callback only fires on later changes.
        Callback(GlobalValues.TeacherMode);//initialize
	}

    private void OnDestroy()
    {
        GlobalValues.RemoveTeacherModeCallback(Callback);
    }

    private void Callback(bool aTeacherMode)
    {
        // Deactivating does not stop the subscription, so the object can be turned back on.
        gameObject.SetActive(aTeacherMode);
    }
}

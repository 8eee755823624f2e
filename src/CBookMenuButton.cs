/*
 * Holds one callback set by SetCallback and runs it when Action is called, unless none is set.
 */
using UnityEngine;

public class CBookMenuButton : MonoBehaviour 
{
    private System.Action _callback;
    
    public void SetCallback(System.Action aCallback)
    {
        _callback = aCallback;
    }

    public void Action()
    {
        if(_callback != null)
        {
            _callback();
        }
    }
}

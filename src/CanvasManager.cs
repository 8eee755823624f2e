/*
 * Exposes, through a static Inst, the Canvas and CanvasScaler of the first CanvasManager to wake.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasManager : MonoBehaviour {

    public static CanvasManager Inst { get; private set; }

    private Canvas _canvas;
    private CanvasScaler _scaler;
    
    private void Awake()
    {
        // Later instances leave Inst unchanged but still cache their own components.
        if (Inst == null)
        {
            Inst = this;
        }

        _scaler = GetComponent<CanvasScaler>();
        _canvas = GetComponent<Canvas>();
    }

    public Canvas GetCanvas()
    {
        return _canvas;
    }

    public CanvasScaler GetScaler()
    {
        return _scaler;
    }
}

using UnityEngine;

/// <summary>
/// The top canvas that dragged items move to, so they are drawn above everything else.
/// </summary>
public class CDragAndDropCanvas : MonoBehaviour
{
    public static CDragAndDropCanvas _instance;

    private void Awake()
    {
        _instance = this;
    }
}

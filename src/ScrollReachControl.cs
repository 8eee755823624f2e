using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>Whether a vertical scroll's content fits its view or is scrolled to the bottom; tells when that changes.</summary>
public class ScrollReachControl : MonoBehaviour
{
    [SerializeField] private ScrollRect _scroll;
    [SerializeField] private UnityEvent _onReachBottom;
    [SerializeField] private UnityEvent _onLeaveBottom;

    private bool _wasBottom;

    public bool Contained
    {
        get { return _scroll.content.rect.height <= ((RectTransform)_scroll.transform).rect.height; }
    }

    public bool Bottom
    {
        get { return Contained || _scroll.verticalNormalizedPosition <= 0.01f; }
    }

    void Update()
    {
        bool tBottom = Bottom;
        if (tBottom != _wasBottom)
        {
            _wasBottom = tBottom;
            (tBottom ? _onReachBottom : _onLeaveBottom).Invoke();
        }
    }
}

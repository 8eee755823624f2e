/*
 * Insets this RectTransform from its parent by the measured sizes of up to four margin rects plus
 * fixed extra offsets. Start applies all four sides once, while Update only keeps the top inset in
 * step with the top margin's height.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ConditionalMargins : MonoBehaviour
{
    [SerializeField]
    private RectTransform _topMargin, _leftMargin, _rightMargin, _bottomMargin;

    private RectTransform _transform;

    [SerializeField]
    private Vector2 _offsetMax;
    [SerializeField]
    private Vector2 _offsetMin;

    void Awake()
    {
        _transform = GetComponent<RectTransform>();
    }

    void Start()
    {
        if (_topMargin != null)
        {
            // offsetMax is measured from the top-right anchors, so the inset is written as a
            // negative value; e.g. a top margin 60 tall with _offsetMax.y of 10 gives offsetMax.y
            // -70.
            float offset = _topMargin.rect.height + _offsetMax.y;
            _transform.offsetMax = new Vector2(_transform.offsetMax.x, -offset);
        }
        
        if (_rightMargin != null)
        {
            float offset = _rightMargin.rect.width + _offsetMax.x;
            _transform.offsetMax = new Vector2(-offset, _transform.offsetMax.y);
        }

        if (_bottomMargin != null)
        {
            // Bottom and left insets go into offsetMin as positive values.
            float offset = _bottomMargin.rect.height + _offsetMin.y;
            _transform.offsetMin = new Vector2(_transform.offsetMin.x, offset);
        }

        if (_leftMargin != null)
        {
            float offset = _leftMargin.rect.width + _offsetMin.x;
            _transform.offsetMin = new Vector2(offset, _transform.offsetMin.y);
        }
    }

    void Update()
    {
        if (_topMargin != null)
        {
            float offset = _topMargin.rect.height + _offsetMax.y;
            offset *= -1f;
            // offsetMax is reassigned only when the value has actually changed.
            if (_transform.offsetMax.y != offset)
            {
                _transform.offsetMax = new Vector2(_transform.offsetMax.x, offset);
            }
        }
    }
}

/*
 * Lays out the active children of this RectTransform in a single row or column, then resizes
 * itself to fit them. Fix chooses anchors, pivot, direction and a starting padding offset from
 * _alignment, places each child at a running offset, and records its size and position. Update
 * calls Fix again when the child count changes or when an active child's position or size no
 * longer matches what Fix recorded, so edits made directly to children are overwritten. Some
 * alignments override _horizontal, so running Fix can change that serialized flag.
 */
using UnityEngine;

public class CInLineLayout : MonoBehaviour {

    [SerializeField]
    private RectOffset _padding;

    /// <summary>
    /// Read-only views of the serialized spacing and padding values.
    /// </summary>
    public float spacing
    {
        get
        {
            return _spacing;
        }
    }
    public RectOffset padding
    {
        get
        {
            return _padding;
        }
    }

    [SerializeField]
    private TextAnchor _alignment;

    [SerializeField]
    private bool _forceExpandWidth = true;

    [SerializeField]
    private bool _forceExpandHeight = true;

    [SerializeField]
    private bool _forceChildExpand = true;

    [SerializeField]
    private bool _horizontal;

    [SerializeField]
    private float _spacing;
    
    private int _childCount;

    private Vector2[] _sizes;
    private Vector2[] _positions;

    private RectTransform _transformCache;
    /// <summary>
    /// Looks up the RectTransform on first use, so Fix works even when it is called before Awake
    /// has filled the cache.
    /// </summary>
    private RectTransform _transform
    {
        get
        {
            if (_transformCache == null)
            {
                _transformCache = GetComponent<RectTransform>();
            }
            return _transformCache;
        }
    }

    void Awake()
    {
        _transformCache = GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        _childCount = _transform.childCount;
        Fix();
    }

    void Update()
    {
        // Checking the count first also keeps the loop below within the arrays, which Fix sized to
        // the child count it last saw.
        if (_transform.childCount != _childCount)
        {
            Fix();
            _childCount = _transform.childCount;
            return;
        }

        for (int i = 0; i < _transform.childCount; i++)
        {
            RectTransform child = _transform.GetChild(i) as RectTransform;
            if (child.gameObject.activeSelf)
            {
                // Inactive children are skipped, because Fix leaves their slots at zero.
                if(child.anchoredPosition != _positions[i]
                    ||
                    child.sizeDelta != _sizes[i])
                {
                    Fix();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// anchor becomes each child's anchorMax and child_anchor its anchorMin. They differ only for
    /// UpperCenter with _forceChildExpand, which stretches children across the container's width.
    /// </summary>
    public void Fix()
    {
        Vector2 anchor = Vector2.zero;
        Vector2 child_anchor = Vector2.zero;
        Vector2 child_pivot = Vector2.zero;
        Vector2 direction = Vector2.one;
        Vector2 offset = Vector2.zero;

        if (_horizontal)
        {
            direction = Vector2.right;
        }
        else
        {
            direction = Vector2.up;
        }

        // Direction points from the starting corner into the container: right-aligned layouts run
        // leftward and upper ones downward. The offset starts from the matching padding.
        if (_alignment == TextAnchor.UpperRight)
        {
            anchor = Vector2.one;
            child_anchor = Vector2.one;
            child_pivot = Vector2.one;
            direction *= -1;
            offset = -Vector2.right * _padding.right - Vector2.up * _padding.top;
        }
        else if (_alignment == TextAnchor.LowerRight)
        {
            anchor = Vector2.right;
            child_anchor = Vector2.right;
            child_pivot = Vector2.right;
            if (_horizontal)
            {
                direction *= -1;
            }
            offset = -Vector2.right * _padding.right + Vector2.up * _padding.bottom;
        }
        else if (_alignment == TextAnchor.MiddleRight)
        {
            // The middle alignments force an axis: MiddleRight, MiddleLeft and MiddleCenter run
            // horizontally, while UpperCenter and LowerCenter run vertically.
            _horizontal = true;
            direction = -Vector2.right;
            anchor = Vector2.up * 0.5f + Vector2.right;
            child_anchor = Vector2.up * 0.5f + Vector2.right;
            child_pivot = Vector2.up * 0.5f + Vector2.right;
            offset = -Vector2.right * _padding.right;
        }
        else if (_alignment == TextAnchor.UpperLeft)
        {
            anchor = Vector2.up;
            child_anchor = Vector2.up;
            child_pivot = Vector2.up;
            if (!_horizontal)
            {
                direction *= -1;
            }
            Debug.Log(_padding);
            offset = Vector2.right * _padding.left - Vector2.up * _padding.top;
        }
        else if (_alignment == TextAnchor.LowerLeft)
        {
            offset = Vector2.right * _padding.left + Vector2.up * _padding.bottom;
        }
        else if (_alignment == TextAnchor.MiddleLeft)
        {
            _horizontal = true;
            direction = Vector2.right;
            anchor = Vector2.up * 0.5f;
            child_anchor = Vector2.up * 0.5f;
            child_pivot = Vector2.up * 0.5f;
            offset = Vector2.right * _padding.left;
        }
        else if (_alignment == TextAnchor.UpperCenter)
        {
            _horizontal = false;
            direction = -Vector2.up;

            if(_forceChildExpand)
            {
                child_anchor = Vector2.up;
                anchor = Vector2.right + Vector2.up;
            }
            else
            {
                child_anchor = Vector2.right*0.5f + Vector2.up;
                anchor = Vector2.right * 0.5f + Vector2.up;
            }

            child_pivot = Vector2.right * 0.5f + Vector2.up;
            offset = -Vector2.up * _padding.top;
        }
        else if (_alignment == TextAnchor.LowerCenter)
        {
            _horizontal = false;
            direction = Vector2.up;
            anchor = Vector2.right * 0.5f;
            child_anchor = Vector2.right * 0.5f;
            child_pivot = Vector2.right * 0.5f;
            offset = Vector2.up * _padding.bottom;
        }
        else if (_alignment == TextAnchor.MiddleCenter)
        {
            _horizontal = true;
            direction = -Vector2.right;
            anchor = Vector2.up * 0.5f + Vector2.right;
            child_anchor = Vector2.up * 0.5f + Vector2.right;
            child_pivot = Vector2.one * 0.5f;
            offset = -Vector2.right * _padding.right;
        }

        // The arrays cover every child, active or not, so their indices match GetChild.
        _sizes = new Vector2[_transform.childCount];
        _positions = new Vector2[_transform.childCount];
        int tActive = 0;

        for (int i = 0; i < _transform.childCount; i++)
        {
            RectTransform child = _transform.GetChild(i) as RectTransform;
            if (child.gameObject.activeSelf)
            {
                child.anchorMax = anchor;
                child.anchorMin = child_anchor;
                child.pivot = child_pivot;

                if(_forceChildExpand && _alignment == TextAnchor.UpperCenter)
                {
                    // With stretched width anchors, a zero x in sizeDelta makes the child exactly
                    // as wide as the container.
                    child.sizeDelta = Vector2.up * child.sizeDelta.y;
                }

                // MiddleCenter uses centred pivots, so the offset advances by half a child before
                // placing it and by the other half plus spacing after. For example, widths 100 and
                // 50 with spacing 10 and no padding put the centres at -50 and -135.
                if (_alignment == TextAnchor.MiddleCenter)
                {
                    offset += Vector2.Scale(child.sizeDelta, direction*0.5f);
                }
                child.anchoredPosition = offset;
                
                if (_alignment == TextAnchor.MiddleCenter)
                {
                    offset += Vector2.Scale(child.sizeDelta, direction * 0.5f) + direction * _spacing;
                }
                else
                {
                    // Edge-pivoted layouts put the next child one size plus spacing further along
                    // the direction. For example, heights 30 with spacing 5, going down from -top,
                    // place children at -top and -top-35.
                    offset = child.anchoredPosition + Vector2.Scale(child.sizeDelta, direction) + direction * _spacing;
                }

                // Only active children record their sizes, so hidden ones add nothing to the
                // total size below.
                _sizes[i] = child.sizeDelta;
                _positions[i] = child.anchoredPosition;
                ++tActive;
            }
        }

        Vector2 sizeDelta = Vector2.zero;

        // The main-axis size is the sum of the child sizes and the cross-axis size is that of the
        // largest child; e.g. widths 100 and 50 with spacing 10 give a width of 160.
        if(_horizontal)
        {
            for (int i = 0; i < _sizes.Length; i++)
            {
                Vector2 size = _sizes[i];
                if (size.y > sizeDelta.y)
                {
                    sizeDelta.y = size.y;
                }
                sizeDelta.x += size.x;
            }
            // Spacing counts the gaps between active children only.
            sizeDelta.x += _spacing * Mathf.Max(tActive - 1, 0);
        }
        else
        {
            for (int i = 0; i < _sizes.Length; i++)
            {
                Vector2 size = _sizes[i];
                if (size.x > sizeDelta.x)
                {
                    sizeDelta.x = size.x;
                }
                sizeDelta.y += size.y;
            }
            sizeDelta.y += _spacing * Mathf.Max(tActive - 1, 0);
        }

        // Without forced expansion on an axis, the container keeps its current size on that axis.
        if(!_forceExpandHeight)
        {
            sizeDelta.y = _transform.sizeDelta.y;
        }
        if(!_forceExpandWidth)
        {
            sizeDelta.x = _transform.sizeDelta.x;
        }

        _transform.sizeDelta = sizeDelta;
        
    }
    

}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[ExecuteInEditMode]
public class CCarousel : MonoBehaviour
{
    [System.Serializable]
    public class IntEvent : UnityEvent<int> { }

    [SerializeField]
    private Graphic _graphic;

    public bool interactible = true;
    [Range(0f, 1f)]
    public float normalizedPosition;
    public int selected;
    public bool moveWithCoursor = true;
    public bool autoRadio = true;
    public float radio = 50f;
    public float radioMod = -100f;
    public float scaleFactor = 0.5f;
    public float adjustTime = 0.3f;
    public float threshold = 0.1f;
    [Range(0.001f, 1f)]
    public float friction;

    [SerializeField]
    private UnityEvent _onHandle, _onStopHandle;
    [SerializeField]
    private IntEvent _onSelect;

    private RectTransform[] _items;

    private List<RectTransform> _obstructions = new List<RectTransform>();

    private bool _adjusting;
    private float _time;
    private float _targetPos;
    private float _fromPos;
    private bool _touchedLastFrame;

    private Canvas _canvas;
    private float _prevNormalizedPos;
    private Vector3 _center;

    private RectTransform _rectTransform;
    private RectTransform rectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = transform as RectTransform;
            }
            return _rectTransform;
        }
    }


    void OnEnable()
    {
        _canvas = GetComponentInParent<Canvas>();
        if (autoRadio) radio = GetRadio();
        GetItems();
        _prevNormalizedPos = normalizedPosition;
    }

    void GetItems()
    {
        List<RectTransform> pItems = new List<RectTransform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                pItems.Add(child as RectTransform);
            }
        }
        _items = pItems.ToArray();

        if (_items.Length > 0)
        {
            LocateItems();
        }
    }

    void LocateItems()
    {
        float pVal = (_items.Length - 1) * (1f - (normalizedPosition - 0.5f / _items.Length));
        selected = Mathf.RoundToInt(Clamp(pVal, _items.Length - 1));

        _center = transform.position + Vector3.forward * radio;

        for (int i = 0; i < _items.Length; i++)
        {
            RectTransform item = _items[i];
            float angle = 360 - ((float)i / _items.Length + normalizedPosition) * 360;
            angle = CMath.ClampDeg(angle);
            item.position = _center + Quaternion.Euler(Vector3.up * angle) * (-Vector3.forward * radio);
            item.rotation = Quaternion.Euler(Vector3.up * angle);
            float posVal = angle;
            if (posVal > 180)
                posVal = Mathf.Abs(posVal - 360);
            posVal /= 180f;
            item.localScale = Vector3.one * (1f - (posVal * scaleFactor));
        }

        _items[selected].SetAsLastSibling();
        _items[Clamp(selected - Mathf.RoundToInt(_items.Length / 2), _items.Length)].SetAsFirstSibling();
    }

    void Update()
    {
        CheckItems();

        if (_items == null || _items.Length == 0)
        {
            return;
        }

        if (_prevNormalizedPos != normalizedPosition)
        {
            LocateItems();
            _prevNormalizedPos = normalizedPosition;
        }

        if (autoRadio && transform.hasChanged)
        {
            radio = GetRadio();
        }

        if (moveWithCoursor && interactible && Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Moved && PointOnRect(touch.position))
            {
                float val = touch.deltaPosition.x / Screen.width;
                if (Mathf.Abs(touch.deltaPosition.x) > Mathf.Abs(touch.deltaPosition.y))
                {
                    if (!_touchedLastFrame)
                        _onHandle.Invoke();
                    _touchedLastFrame = true;
                    normalizedPosition += val;
                    _adjusting = false;
                }
            }
        }
        else if (moveWithCoursor && interactible && CTouchInputControl.GetOneTouch())
        {
            if (PointOnRect(CTouchInputControl.GetOneTouchPos()))
            {
                Vector2 delta = CTouchInputControl.GetTouchDelta();
                float val = delta.x / Screen.width;
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                {
                    if (!_touchedLastFrame)
                        _onHandle.Invoke();
                    _touchedLastFrame = true;
                    normalizedPosition += val;
                    _adjusting = false;
                }
            }
        }
        else if (_adjusting)
        {
            if (_time < adjustTime)
            {
                normalizedPosition = Mathf.Lerp(_fromPos, _targetPos, _time / adjustTime);
            }
            else
            {
                normalizedPosition = _targetPos;
                _adjusting = false;

                _onSelect.Invoke(selected);

                return;
            }
            _time += Time.deltaTime;
        }
        else if (_touchedLastFrame)
        {
            _onStopHandle.Invoke();

            Adjust();
            _touchedLastFrame = false;
        }        
        ClampNormalizedPosition();
    }

    bool PointOnRect(Vector2 aPoint)
    {
        foreach (var item in _obstructions)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(item, aPoint, _canvas.worldCamera))
            {
            }
        }
        return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, aPoint, _canvas.worldCamera);
    }

    void Adjust()
    {
        _targetPos = 1f - (1f / _items.Length) * selected;
        _fromPos = normalizedPosition;
        if (Mathf.Abs(_targetPos - _fromPos) > 0.5f)
        {
            if (_targetPos < _fromPos)
            {
                _targetPos++;
            }
            else
            {
                _targetPos--;
            }
        }
        _adjusting = true;
        _time = 0f;
    }
    
    int Clamp(int aVal, int aMax)
    {
        if (aVal < 0)
        {
            aVal += aMax;
        }
        else if (aVal >= aMax)
        {
            aVal -= aMax;
        }
        if (aVal < 0 || aVal >= aMax)
        {
            return Clamp(aVal, aMax);
        }

        return aVal;
    }
    float Clamp(float aVal, float aMax)
    {
        if (aVal < 0f)
        {
            aVal += aMax;
        }
        else if (aVal > aMax)
        {
            aVal -= aMax;
        }
        if (aVal < 0 || aVal > aMax)
        {
            return Clamp(aVal, aMax);
        }

        return aVal;
    }
    void ClampNormalizedPosition()
    {
        normalizedPosition = Clamp(normalizedPosition, 1f);
    }

    float GetRadio()
    {
        float radio = (_canvas.worldCamera.orthographicSize / Screen.height);
        radio *= _canvas.scaleFactor;
        return radio * (rectTransform.rect.width * 0.5f + radioMod);
    }

    void CheckItems()
    {
        if (_items == null)
        {
            GetItems();
            return;
        }

        int activeCount = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject.activeSelf)
            {
                activeCount++;
            }
        }

        if (activeCount != _items.Length)
        {
            GetItems();
            return;
        }
    }

    public void RefreshItems()
    {
        GetItems();
    }

#if UNITY_EDITOR
    void OnDrawGizmosSelected()
    {
        if (_items == null)
            return;
        GUI.color = Color.red;
        for (int i = 0; i < _items.Length; i++)
        {
            RectTransform item = _items[i];

            if (item != null && item.gameObject != null)
            {
                CGizmos.Label(item.position, i.ToString());
            }
        }
    }
#endif

    public void Select(int aIndex, bool aInstant = false)
    {        
        selected = aIndex;
        if (aInstant)
        {
            normalizedPosition = 1f - (1f / _items.Length) * selected;
        }
        else
        {
            Adjust();
        }
    }
    public void SelectNext()
    {
        selected++;
        Adjust();
    }
    public void SelectPrevious()
    {
        selected--;
        Adjust();
    }
    public void AddObstruction(RectTransform aTransform)
    {
        _obstructions.Add(aTransform);
    }
    
    public void SetInteractible(bool aValue)
    {
        interactible = aValue;
    }
}

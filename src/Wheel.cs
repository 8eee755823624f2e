using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>Rotary control turned by dragging around its centre; released, it settles on the nearest of its states.</summary>
public class Wheel : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    // Degrees per second while settling on a state.
    [SerializeField] private float _snapSpeed = 360;

    // Clockwise degrees turned since the start.
    private float _angle;
    private float _pointerAngle;
    private bool _dragging;

    public int DiscreteStates { get; set; }

    public float GetAngle()
    {
        return _angle;
    }

    // The pointer's direction from the wheel's centre, counter-clockwise degrees.
    float PointerAngle(PointerEventData aData)
    {
        Vector2 tDir = aData.position - RectTransformUtility.WorldToScreenPoint(aData.pressEventCamera, transform.position);
        return Mathf.Atan2(tDir.y, tDir.x) * Mathf.Rad2Deg;
    }

    public void OnBeginDrag(PointerEventData aData)
    {
        _dragging = true;
        _pointerAngle = PointerAngle(aData);
    }

    public void OnDrag(PointerEventData aData)
    {
        float tAngle = PointerAngle(aData);
        _angle -= Mathf.DeltaAngle(_pointerAngle, tAngle);
        _pointerAngle = tAngle;
        transform.localEulerAngles = Vector3.back * _angle;
    }

    public void OnEndDrag(PointerEventData aData)
    {
        _dragging = false;
    }

    void Update()
    {
        if (_dragging || DiscreteStates <= 0)
        {
            return;
        }
        float tStep = 360f / DiscreteStates;
        _angle = Mathf.MoveTowards(_angle, Mathf.Round(_angle / tStep) * tStep, _snapSpeed * Time.deltaTime);
        transform.localEulerAngles = Vector3.back * _angle;
    }
}

/*
 * Moves a UI element with the pointer, keeping the offset at which it was grabbed, and reports
 * each move and each drag end through events. Pointer down stores the offset from pointer to
 * element in world space. Each drag places the element at the pointer plus that offset. Drag end
 * only raises ForwardDragEnd. All three pointer handlers do nothing while GameManager reports a
 * pause.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Drag : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerDownHandler {
    RectTransform rect;
    Vector3 dragDelta;
    Vector3 positionBeforeDrag;
    Canvas canvas;

    [NonSerialized]
    public Drop LastDrop;
    public List<string> Log;

    public event Action<Vector3> ForwardDrag;
    public event Action ForwardDragEnd;

    /// <summary>
    /// Start must run before any pointer event, because mouseInWorld and drag use the cached canvas
    /// and rect.
    /// </summary>
    void Start() {
        rect = GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
    }

    private Vector3 mouseInWorld() {
        Vector2 mouseInRect;
        // Maps the screen mouse position into the canvas rect's local space using the canvas
        // camera, then into world space, so the result can be compared with rect.position.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(), Input.mousePosition, canvas.worldCamera, out mouseInRect);
        return canvas.transform.TransformPoint(mouseInRect);
    }
    public void OnDrag(PointerEventData eventData) {
        if(GameManager.Inst != null && GameManager.Inst.IsPaused())
        {
            return;
        }
        // A frame in which the pointer did not move causes no move and raises no event.
        if (eventData.delta.sqrMagnitude == 0) {
            return;
        }
        
        drag(mouseInWorld() + dragDelta);
    }

    public void OnPointerDown(PointerEventData eventData) {
        if(GameManager.Inst == null || !GameManager.Inst.IsPaused())
        {
            dragDelta = rect.position - mouseInWorld();
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        if(GameManager.Inst == null || !GameManager.Inst.IsPaused())
        {
            end();
        }
    }

    /// <summary>
    /// Places the element and raises both events, as if a drag had ended at that position.
    /// </summary>
    public void MoveTo(Vector2 position) {
        drag(position);
        end();
    }

    private void drag(Vector3 position) {
        Vector3 prevPosition = rect.position;
        rect.position = position;
        // Listeners receive the actual displacement; a move from (0,0,0) to (3,4,0) sends (3,4,0).
        if (ForwardDrag != null) ForwardDrag(rect.position - prevPosition);
    }


    private void end() {
        if (ForwardDragEnd != null) ForwardDragEnd();
    }
}

// Stand-in for UnityEngine.EventSystems: handler interfaces, event data, ExecuteEvents, UIBehaviour, EventTrigger, and an
// EventSystem that also does the StandaloneInputModule's mouse work: raycast of UI graphics, enter/exit, down/up/click, drag/drop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is dropped here; Unity's BaseEventData keeps it and exposes
        /// currentInputModule and selectedObject through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public int depth, sortingOrder;
        public Vector2 screenPosition;
        internal Camera camera;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public List<GameObject> hovered = new List<GameObject>();
        public GameObject pointerEnter { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject pointerPress { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public bool eligibleForClick { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public bool useDragThreshold { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }
        public Camera enterEventCamera => pointerCurrentRaycast.camera;
        public Camera pressEventCamera => pointerPressRaycast.camera;
        public bool IsPointerMoving() => delta.sqrMagnitude > 0;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit((PointerEventData)d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, d) => h.OnInitializePotentialDrag((PointerEventData)d);
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag((PointerEventData)d);
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag((PointerEventData)d);
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag((PointerEventData)d);
        public static EventFunction<IDropHandler> dropHandler { get; } = (h, d) => h.OnDrop((PointerEventData)d);
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

        // Handlers on one object: every component implementing T, Behaviours only when active and enabled.
        static T[] Handlers<T>(GameObject go) => go == null ? new T[0]
            : go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToArray();

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            T[] tList = Handlers<T>(target);
            foreach (T h in tList) Engine.Safe(() => functor(h, eventData));
            return tList.Length > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            List<GameObject> tChain = new List<GameObject>();
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent) tChain.Add(t.gameObject);
            foreach (GameObject g in tChain) if (Execute(g, eventData, callbackFunction)) return g;
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Length > 0;

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent) if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    // The input module's mouse processing lives here: each frame the current EventSystem raycasts the pointer and sends events.
    [DefaultExecutionOrder(-1000)]
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        public static EventSystem current => s_Systems.Count > 0 ? s_Systems[0] : null;

        /// <summary>
        /// Fixed at Unity's default of 10 pixels; Unity's EventSystem lets this be changed through
        /// pixelDragThreshold, which this stub does not offer.
        /// </summary>
        const int DragThreshold = 10;
        GameObject m_CurrentSelected;
        bool m_Selecting;
        PointerEventData m_Pointer;
        public GameObject currentSelectedGameObject => m_CurrentSelected;
        public bool alreadySelecting => m_Selecting;

        protected override void OnEnable() => s_Systems.Add(this);
        protected override void OnDisable() => s_Systems.Remove(this);

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
            if (selected == m_CurrentSelected) return;
            m_Selecting = true;
            try
            {
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_Selecting = false; }
        }

        // Every active, enabled raycast-target Graphic of the open scenes under the point, topmost first: overlay canvases above
        // the others, then the higher sorting order of the root canvas (no canvas here overrides sorting), then the later drawn.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<(RaycastResult r, int tier)> tHits = new List<(RaycastResult, int)>();
            int tDepth = 0;
            // Only UI Graphics under a canvas are hit here: no Physics or Physics2D raycaster is
            // consulted, so objects that Unity would reach through such a raycaster on a camera
            // get no pointer events.
            foreach (Component c in Engine.SceneComponents(false))
            {
                tDepth++;
                if (!(c is Graphic g) || !g.raycastTarget || !g.isActiveAndEnabled) continue;
                Canvas tCanvas = g.canvas;
                if (tCanvas == null) continue;
                Canvas tRoot = tCanvas.rootCanvas;
                // A world-space canvas without a worldCamera is tested with no camera here, where
                // Unity's GraphicRaycaster falls back to Camera.main.
                Camera tCam = tRoot.renderMode == RenderMode.ScreenSpaceOverlay ? null : tRoot.worldCamera;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, tCam) || !RaycastValid(g.transform, eventData.position, tCam)) continue;
                tHits.Add((new RaycastResult { gameObject = g.gameObject, depth = tDepth, sortingOrder = tRoot.sortingOrder, screenPosition = eventData.position, camera = tCam },
                    tRoot.renderMode == RenderMode.ScreenSpaceOverlay ? 1 : 0));
            }
            raycastResults.AddRange(tHits.OrderByDescending(h => h.tier).ThenByDescending(h => h.r.sortingOrder).ThenByDescending(h => h.r.depth).Select(h => h.r));
        }

        // Unity's Graphic.Raycast filters: every canvas above enabled; CanvasGroups blocking raycasts and Masks/RectMask2Ds not
        // containing the point reject it.
        static bool RaycastValid(Transform aFrom, Vector2 aPoint, Camera aCam)
        {
            for (Transform t = aFrom; t != null; t = t.parent)
                foreach (Component c in t.GetComponents<Component>())
                {
                    // Every CanvasGroup up the chain is checked, even above one with
                    // ignoreParentGroups set; Unity's Graphic.Raycast stops consulting outer
                    // groups past such a group.
                    if (c is Canvas cv) { if (!cv.enabled) return false; }
                    else if (c is CanvasGroup cg && cg.enabled && !cg.blocksRaycasts) return false;
                    else if ((c is Mask || c is RectMask2D) && ((Behaviour)c).isActiveAndEnabled && !RectTransformUtility.RectangleContainsScreenPoint((RectTransform)t, aPoint, aCam)) return false;
                }
            return true;
        }

        void Update()
        {
            if (current != this) return;
            Vector2 tPos = Input.mousePosition;
            PointerEventData d = m_Pointer ??= new PointerEventData(this) { position = tPos };
            d.delta = tPos - d.position;
            d.position = tPos;
            // Only the left mouse button is processed: right and middle presses, the scroll wheel,
            // touches, and keyboard navigation, submit and cancel, which Unity's
            // StandaloneInputModule also handles, send nothing here.
            d.button = PointerEventData.InputButton.Left;
            List<RaycastResult> tHits = new List<RaycastResult>();
            RaycastAll(d, tHits);
            d.pointerCurrentRaycast = tHits.Count > 0 ? tHits[0] : default;
            GameObject tOver = d.pointerCurrentRaycast.gameObject;
            if (Input.GetMouseButtonDown(0)) Press(d, tOver);
            if (Input.GetMouseButtonUp(0)) Release(d, tOver);
            EnterExit(d, tOver);
            Drag(d);
        }

        void Press(PointerEventData d, GameObject aOver)
        {
            d.eligibleForClick = true; d.delta = Vector2.zero; d.dragging = false; d.useDragThreshold = true;
            d.pressPosition = d.position; d.pointerPressRaycast = d.pointerCurrentRaycast;
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(aOver) != m_CurrentSelected) SetSelectedGameObject(null, d);
            // No clickCount or clickTime is kept, so double clicks are not counted, unlike Unity,
            // whose input module updates both on each press.
            d.pointerPress = ExecuteEvents.ExecuteHierarchy(aOver, d, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(aOver);
            d.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(aOver);
            if (d.pointerDrag != null) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.initializePotentialDrag);
        }

        void Release(PointerEventData d, GameObject aOver)
        {
            ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
            GameObject tClick = ExecuteEvents.GetEventHandler<IPointerClickHandler>(aOver);
            if (d.pointerPress != null && d.pointerPress == tClick && d.eligibleForClick) ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerClickHandler);
            else if (d.pointerDrag != null && d.dragging) ExecuteEvents.ExecuteHierarchy(aOver, d, ExecuteEvents.dropHandler);
            d.eligibleForClick = false; d.pointerPress = null;
            if (d.pointerDrag != null && d.dragging) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.endDragHandler);
            d.dragging = false; d.pointerDrag = null;
            if (aOver != d.pointerEnter) { EnterExit(d, null); EnterExit(d, aOver); }
        }

        // BaseInputModule.HandlePointerExitAndEnter: exit up to the common ancestor, enter down from it.
        static void EnterExit(PointerEventData d, GameObject aTarget)
        {
            if (aTarget == null || d.pointerEnter == null)
            {
                foreach (GameObject g in d.hovered.ToArray()) ExecuteEvents.Execute(g, d, ExecuteEvents.pointerExitHandler);
                d.hovered.Clear();
                if (aTarget == null) { d.pointerEnter = null; return; }
            }
            if (d.pointerEnter == aTarget) return;
            Transform tCommon = null;
            for (Transform t = d.pointerEnter == null ? null : d.pointerEnter.transform; t != null && tCommon == null; t = t.parent)
                if (aTarget.transform.IsChildOf(t)) tCommon = t;
            for (Transform t = d.pointerEnter == null ? null : d.pointerEnter.transform; t != null && t != tCommon; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerExitHandler);
                d.hovered.Remove(t.gameObject);
            }
            d.pointerEnter = aTarget;
            for (Transform t = aTarget.transform; t != null && t != tCommon; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerEnterHandler);
                d.hovered.Add(t.gameObject);
            }
        }

        void Drag(PointerEventData d)
        {
            if (!d.IsPointerMoving() || d.pointerDrag == null) return;
            if (!d.dragging && (!d.useDragThreshold || (d.pressPosition - d.position).sqrMagnitude >= DragThreshold * DragThreshold))
            {
                ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.beginDragHandler);
                d.dragging = true;
            }
            if (!d.dragging) return;
            if (d.pointerPress != d.pointerDrag)
            {
                ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
                d.eligibleForClick = false; d.pointerPress = null;
            }
            ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.dragHandler);
        }
    }

    /// <summary>
    /// Scroll (7), UpdateSelected (8), Move (11), Submit (15) and Cancel (16) of Unity's enum are
    /// absent, and EventTrigger here has no handlers for them; the members kept have Unity's
    /// numbers, so serialized entries still map to the same events.
    /// </summary>
    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Select = 9, Deselect = 10, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14 }

    // Calls the UnityEvents wired to each pointer event it receives (as a scene wires it).
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
        IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, ISelectHandler, IDeselectHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable] public class Entry { public EventTriggerType eventID = EventTriggerType.PointerClick; public TriggerEvent callback = new TriggerEvent(); }
        [SerializeField] List<Entry> m_Delegates;
        public List<Entry> triggers => m_Delegates ??= new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData) { foreach (Entry e in triggers.ToArray()) if (e.eventID == id) e.callback?.Invoke(eventData); }
        public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
        public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => Execute(EventTriggerType.InitializePotentialDrag, eventData);
        public virtual void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
        public virtual void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);
        public virtual void OnDrop(PointerEventData eventData) => Execute(EventTriggerType.Drop, eventData);
        public virtual void OnSelect(BaseEventData eventData) => Execute(EventTriggerType.Select, eventData);
        public virtual void OnDeselect(BaseEventData eventData) => Execute(EventTriggerType.Deselect, eventData);
    }
}

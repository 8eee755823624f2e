// Stand-in for UnityEngine.UI's Selectable, Button, Toggle, Slider, Scrollbar and InputField: their values and
// events, driven by the EventSystem's pointer events as Unity's are (no visual transitions).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's Selectable also answers pointer up, enter, exit and move events; with no navigation
    /// here, arrow keys or a gamepad never move the selection between controls.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) EventSystem.current.SetSelectedGameObject(null);
            }
        }

        // (No CanvasGroup here turns interaction off.)
        public virtual bool IsInteractable() => m_Interactable;

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            // Unity also skips this selection when the navigation mode is None; no such mode
            // exists in this stub.
            if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    /// <summary>
    /// Unlike Unity's Button, this one has no submit handler, so the Submit input on a selected
    /// button does not fire onClick.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value, true); }

        void Set(bool aValue, bool aNotify)
        {
            if (m_IsOn == aValue) return;
            m_IsOn = aValue;
            if (aNotify) onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    // Left to right from 0 to 1 with a handle (every slider here; Unity's defaults).
    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] RectTransform m_HandleRect;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        Vector2 m_Offset;

        public RectTransform handleRect { get => m_HandleRect; set { m_HandleRect = value; UpdateVisuals(); } }
        public virtual float value { get => m_Value; set => Set(value); }
        public SliderEvent onValueChanged => m_OnValueChanged;

        protected override void OnEnable() { Set(m_Value, false); UpdateVisuals(); }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float v = Mathf.Clamp01(input);
            if (m_Value == v) return;
            m_Value = v;
            UpdateVisuals();
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        // The handle sits at the value (anchors along x).
        void UpdateVisuals()
        {
            if (m_HandleRect != null) { m_HandleRect.anchorMin = new Vector2(m_Value, 0); m_HandleRect.anchorMax = new Vector2(m_Value, 1); }
        }

        // The value follows the pointer along the handle's container rect.
        void UpdateDrag(PointerEventData eventData, Camera cam)
        {
            RectTransform r = m_HandleRect != null ? m_HandleRect.parent as RectTransform : null;
            if (r == null || r.rect.width <= 0 || !RectTransformUtility.ScreenPointToLocalPointInRectangle(r, eventData.position, cam, out Vector2 tLocal)) return;
            tLocal -= r.rect.position + m_Offset;
            value = Mathf.Clamp01(tLocal.x / r.rect.width);
        }

        bool MayDrag(PointerEventData eventData) => IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            base.OnPointerDown(eventData);
            m_Offset = Vector2.zero;
            Vector2 tPress = eventData.pointerPressRaycast.screenPosition;
            if (m_HandleRect != null && RectTransformUtility.RectangleContainsScreenPoint(m_HandleRect, tPress, eventData.enterEventCamera))
            {
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_HandleRect, tPress, eventData.pressEventCamera, out Vector2 tLocal)) m_Offset = tLocal;
            }
            else UpdateDrag(eventData, eventData.pressEventCamera);
        }

        public virtual void OnDrag(PointerEventData eventData) { if (MayDrag(eventData)) UpdateDrag(eventData, eventData.pressEventCamera); }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;
    }

    /// <summary>
    /// Empty here: Unity's Scrollbar has a value, a size and onValueChanged, and drags its handle,
    /// none of which this stub has.
    /// </summary>
    public class Scrollbar : Selectable { }

    // Typing ends when the field is deselected (as on Enter), which sends onEndEdit once.
    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] Text m_TextComponent;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] string m_Text = "";
        bool m_AllowInput;

        public Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public SubmitEvent onEndEdit => m_OnEndEdit;
        /// <summary>
        /// Unity's text setter also fires onValueChanged and applies the character limit and
        /// validation; this one only stores the string and copies it to the label.
        /// </summary>
        public string text { get => m_Text; set { m_Text = value ?? ""; UpdateLabel(); } }

        protected override void OnEnable() => UpdateLabel();
        void UpdateLabel() { if (m_TextComponent != null) m_TextComponent.text = m_Text; }

        public void ActivateInputField() { if (IsActive() && IsInteractable()) m_AllowInput = true; }
        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            if (IsInteractable()) m_OnEndEdit.Invoke(m_Text);
        }
        public override void OnSelect(BaseEventData eventData) => ActivateInputField();
        public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();
    }
}

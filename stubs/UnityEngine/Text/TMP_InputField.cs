// Stand-in for TMPro.TMP_InputField (text shown in textComponent, masked for passwords; placeholder while empty) and TMP_Dropdown.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] TMP_Text m_TextComponent;
        [SerializeField] Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType;
        /// <summary>
        /// Nothing in this stub invokes onEndEdit, whereas TMP raises it when editing ends.
        /// </summary>
        [field: SerializeField] public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public TMP_Text textComponent { get => m_TextComponent; set { m_TextComponent = value; Show(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; Show(); } }
        public ContentType contentType { get => m_ContentType; set { m_ContentType = value; Show(); } }

        public string text { get => m_Text; set { m_Text = value ?? ""; Show(); } }

        void Show()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin ? new string('*', m_Text.Length) : m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = m_Text.Length == 0;
        }
    }

    public class TMP_Dropdown : Selectable { }
}

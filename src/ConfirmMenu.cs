/*
 * Shows one reusable yes/no dialog, reached through the static Inst. Show fills in the message and
 * button labels, stores the callback and reveals the attached UIElement. OnClick passes the
 * pressed button to that callback and hides the dialog again.
 */
using System;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmMenu : MonoBehaviour
{  
    [SerializeField]
    private TextMeshProUGUI _textMesh;
    [SerializeField]
    private TextMeshProUGUI _okAnswerMesh;
    [SerializeField]
    private TextMeshProUGUI _noAnswerMesh;
    [SerializeField]
    private Toggle _toggle;

    public static ConfirmMenu Inst;

    private UIElement _element;
    private Action<bool> _action;

    private void Awake()
    {
        Inst = this;
    }

    public void Show(string text, Action<bool> action, string okText = "OK", string noText = "NO", bool useTimer = true) 
    {
        _textMesh.text = text;
        _okAnswerMesh.text = okText;
        _noAnswerMesh.text = noText;
        _toggle.isOn = false;
        _action = action;

        GetComponent<UIElement>().Show(false);
    }

    public void OnClick(int aResponse) 
    {
        // Response 0 is the OK button and becomes true, and any other value becomes false.
        bool val = aResponse == 0;
        // A plain message (the sign-in errors) comes with no action.
        _action?.Invoke(val);

        GetComponent<UIElement>().Hide(false);

        _toggle.isOn = false;
    }
}

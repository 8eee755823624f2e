/*
 * Runs an activation-key prompt on a UIElement. Show activates and shows the element and focuses
 * the input. EnterKey requires an exact match with key; on a match it stores the input in
 * PlayerPrefs under "activationKey" and hides the prompt one frame later. Otherwise it tints the
 * input's Image. While the prompt is visible, Update submits on Return or keypad Enter.
 */
using DoozyUI;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UIElement))]
public class KeyMenu : MonoBehaviour
{
    [SerializeField]
    public string key;
    [SerializeField]
    InputField _keyInput;
    [SerializeField]
    Color _wrongColor = Color.red;

    UIElement _element;
    Image _image;
    void Awake()
    {
        _image = _keyInput.GetComponent<Image>();
    }
    /// <summary>
    /// Fetched on first use and cached for the later Show and Update calls.
    /// </summary>
    UIElement Getelement()
    {
        if(_element == null)
        {
            _element = GetComponent<UIElement>();
        }
        return _element;
    }
    public void Show()
    {
        gameObject.SetActive(true);
        Getelement().Show();
        _keyInput.Select();
    }
    public void EnterKey()
    {
        if(_keyInput.text == key)
        {
            // PlayerPrefs es para guardar datos locales del juego
            PlayerPrefs.SetString("activationKey", _keyInput.text);
            GlobalValues.ExecuteNextFrame(()=>
            {
                Getelement().Hide();
            }, 1);
        }
        else
        {
            // The wrong-key tint stays on; nothing here resets it after a correct entry.
            _image.color = _wrongColor;
        }
    }
    void Update()
    {
        if(Getelement().isVisible)
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                EnterKey();
            }
        }
    }
}

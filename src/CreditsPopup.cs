using DG.Tweening;
using DoozyUI;
using UnityEngine;
using UnityEngine.EventSystems;

public class CreditsPopup : MonoBehaviour
{
    UIElement _uiElement;
    // la anim en la escena muestra el panel directamente acá llama al uiElement
    void Awake()
    {
        _uiElement = GetComponent<UIElement>();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        GlobalValues.ExecuteNextFrame(() => 
        {
            _uiElement.Show();
        }, 1);
    }

    public void Hide()
    {
        GlobalValues.ExecuteNextFrame(() =>
        {
            _uiElement.Hide();
        }, 1);
    }
}

/*
 * Keeps a UI Toggle in step with the screen's fullscreen state: it reads the state when enabled
 * and applies the toggle's value when it changes, optionally mirroring it to an Animator bool.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class CFullscreenToggle : MonoBehaviour {

    [SerializeField]
    private bool _useAnimator;

    [SerializeField]
    private Animator _animator;

    private Toggle _toggle;

    [SerializeField]
    private string _varName = "on";

    void Awake()
    {
        _toggle = GetComponent<Toggle>();
        _toggle.onValueChanged.AddListener(OnToggle);
    }

    void OnEnable()
    {
        _toggle.isOn = Screen.fullScreen;
    }

    void OnToggle(bool aValue)
    {
        // Entering fullscreen goes through SetResolution at the display's current resolution,
        // while leaving it only clears Screen.fullScreen.
        if (_toggle.isOn && !Screen.fullScreen)
        {
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
        }
        else
        {
            Screen.fullScreen = _toggle.isOn;
        }

        if (_useAnimator)
            _animator.SetBool(_varName, _toggle.isOn);
    }
}

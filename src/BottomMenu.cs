/*
 * Drives a bottom navigation bar in which each index ties together a menu UIElement, an icon
 * Image, a pair of unselected and selected sprites, and a label text. ShowMenu by index does
 * nothing when that menu is already MainMenu's current one. Otherwise it highlights the tab and
 * asks MainMenu to show the menu. The UIElement overloads look up the index first. Awake publishes
 * the instance through Inst and hashes the animator parameter name once, and the shadow show and
 * hide calls reuse that hash.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using DoozyUI;

public class BottomMenu : MonoBehaviour
{
    /// <summary>
    /// The order of this array defines the tab indices that every other array and the int overloads
    /// rely on.
    /// </summary>
    [SerializeField]
    UIElement[] _menues;
    [SerializeField]
    Image[] _images;
    [SerializeField]
    Sprite[] _unselectedSprites;
    [SerializeField]
    Sprite[] _selectedSprites;
    [SerializeField]
    TMPro.TextMeshProUGUI[] _texts;
    [SerializeField]
    Color _colorSelected;
    [SerializeField]
    Color _colorUnselected;
    [SerializeField]
    Animator _shadowAnimator;
    [SerializeField]
    GameObject _teacherMenuButton;

    /// <summary>
    /// Holds the hash of _onTriggerString computed in Awake; ShowShadow and HideShadow set it as a
    /// bool parameter.
    /// </summary>
    int _onTrigger;
    [SerializeField]
    string _onTriggerString = "on";

    public static BottomMenu Inst { get; private set; }
    void Awake()
    {
        Inst = this;
        _onTrigger = Animator.StringToHash(_onTriggerString);
    }

    public void ShowMenu(int aMenu)
    {
        // Tapping the tab of the menu already on screen neither re-highlights it nor asks MainMenu
        // to show it again.
        if(_menues[aMenu] == MainMenu.Inst.CurrentMenu)
        {
            return;
        }
        SelectMenu(aMenu);
        MainMenu.Inst.ShowMenu(_menues[aMenu]);
    }
    public void SelectMenu(int aMenu)
    {
        // Every tab before and after aMenu gets its unselected sprite and aMenu gets the selected
        // one; with four tabs and aMenu 2, tabs 0, 1 and 3 end up unselected.
        for(int i = 0; i < aMenu; i++)
        {
            _images[i].sprite = _unselectedSprites[i];
        }
        _images[aMenu].sprite = _selectedSprites[aMenu];
        for (int i = aMenu + 1; i < _images.Length; i++)
        {
            _images[i].sprite = _unselectedSprites[i];
        }

        for (int i = 0; i < aMenu; i++)
        {
            _texts[i].color = _colorUnselected;
        }
        _texts[aMenu].color = _colorSelected;

        // This loop is bounded by _images.Length, so _texts needs at least as many entries as
        // _images.
        for (int i = aMenu + 1; i < _images.Length; i++)
        {
            _texts[i].color = _colorUnselected;
        }

    }
    /// <summary>
    /// This is a linear search; a menu not found in _menues leaves everything unchanged, and only
    /// the first match is used.
    /// </summary>
    public void ShowMenu(UIElement aMenu)
    {
        for(int i = 0; i < _menues.Length; i++)
        {
            if(_menues[i] == aMenu)
            {
                ShowMenu(i);
                break;
            }
        }
    }
    /// <summary>
    /// Same lookup as above, but it only updates the tab highlight without showing any menu.
    /// </summary>
    public void SelectMenu(UIElement aMenu)
    {
        for (int i = 0; i < _menues.Length; i++)
        {
            if (_menues[i] == aMenu)
            {
                SelectMenu(i);
                break;
            }
        }
    }
    public void EnableTeacherMenu(bool active)
    {
        _teacherMenuButton.SetActive(active);
    }
    public void ShowShadow()
    {
        _shadowAnimator.SetBool(_onTrigger, true);
    }
    public void HideShadow()
    {
        _shadowAnimator.SetBool(_onTrigger, false);
    }
}

using System;
using System.Collections.Generic;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The book's menu: the unit's sections and one button per extra-content type of the page shown.</summary>
public class CBookMenu : MonoBehaviour
{
    [Serializable]
    public class ExtraButton
    {
        public string type;
        public CBookMenuButton prefab;
    }

    public static CBookMenu Inst { get; private set; }

    [SerializeField] private Button _menuButton;
    [SerializeField] private UIElement _menu;
    [SerializeField] private RectTransform _sectionsRoot;
    [SerializeField] private CBookSectionButton _sectionPrefab;
    [SerializeField] private RectTransform _extrasRoot;
    // In the order they are listed.
    [SerializeField] private ExtraButton[] _extraButtons;
    [SerializeField] private GameObject _noExtras;

    private readonly Dictionary<string, CBookMenuButton> _buttons = new Dictionary<string, CBookMenuButton>();
    private CBookSectionButton[] _sections;

    void Awake()
    {
        Inst = this;
    }

    public void DisableMenuButton()
    {
        _menuButton.interactable = false;
    }

    public void EnableMenuButton()
    {
        _menuButton.interactable = true;
    }

    // A page is shown: the menu closes and loses the last page's buttons.
    public void Clear()
    {
        if (_menu.isVisible)
        {
            _menu.Hide(false);
        }
        foreach (CBookMenuButton tButton in _buttons.Values)
        {
            Destroy(tButton.gameObject);
        }
        _buttons.Clear();
    }

    // The button of that extra-content type, made once per page; null for a type with no button.
    public CBookMenuButton GetButton(string aType)
    {
        CBookMenuButton tButton;
        if (!_buttons.TryGetValue(aType, out tButton))
        {
            ExtraButton tData = Array.Find(_extraButtons, b => b.type == aType);
            if (tData == null)
            {
                return null;
            }
            tButton = Instantiate(tData.prefab, _extrasRoot, false);
            _buttons[aType] = tButton;
        }
        return tButton;
    }

    // Orders the page's buttons as listed and marks the sections up to the current page's one.
    public void SortContent()
    {
        int tIndex = 0;
        foreach (ExtraButton tData in _extraButtons)
        {
            CBookMenuButton tButton;
            if (_buttons.TryGetValue(tData.type, out tButton))
            {
                tButton.transform.SetSiblingIndex(tIndex++);
            }
        }
        _noExtras.SetActive(tIndex == 0);

        CCourse.Unit tUnit = GlobalValues.currentUnit;
        if (_sections == null)
        {
            _sections = new CBookSectionButton[Mathf.Min(tUnit.sections.Length, tUnit.section_names.Length)];
            for (int i = 0; i < _sections.Length; i++)
            {
                _sections[i] = Instantiate(_sectionPrefab, _sectionsRoot, false);
                _sections[i].SetSection(i);
            }
        }

        int tProgression = CBook.Inst.GetCurrentPage().Progression;
        for (int i = 0; i < _sections.Length; i++)
        {
            _sections[i].SetActive(i <= tProgression, i == tProgression);
        }
    }
}

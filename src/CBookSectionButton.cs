/*
 * Shows one unit section's name and jumps the book to that section's page when clicked, passing
 * the section-button flag so a stopped paginator resumes. SetActive chooses the font from aCurrent
 * and the sprite from aActive independently.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CBookSectionButton : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI _text;
    [SerializeField]
    Image _image;
    [SerializeField]
    FontData _currentProgressFont;
    [SerializeField]
    FontData _disabledProgressFont;
    [SerializeField]
    Sprite _activeSprite;
    [SerializeField]
    Sprite _inactiveSprite;

    int _section;

    public void SetSection(int aSection)
    {
        _section = aSection;
        // _section must be a valid index into section_names.
        _text.text = GlobalValues.currentUnit.section_names[_section];
    }

    public void GoToSection()
    {
        CBook.Inst.GoToProgression(_section, false, true);
    }

    public void SetActive(bool aActive, bool aCurrent)
    {
        if(aCurrent)
        {
            _currentProgressFont.Apply(_text);
        }
        else
        {
            _disabledProgressFont.Apply(_text);
        }

        _image.sprite = aActive ? _activeSprite : _inactiveSprite;
    }
}

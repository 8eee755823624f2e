/*
 * A numbered marker for one answer slot. It shows its number, turns a selection child object on or
 * off, tints a group of graphics, and switches one graphic between a selected and an unselected
 * color.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CAnswerObj : MonoBehaviour {
    [SerializeField]
    private GameObject _selectedObj;
    [SerializeField]
    private Graphic[] _coloredObjs;
    [SerializeField]
    private TextMeshProUGUI _num;
    [SerializeField]
    private Graphic _image;
    [SerializeField]
    private Color _selectedColor = Color.white;
    [SerializeField]
    private Color _unselectedColor = Color.gray;

    public void Toggle(bool aValue)
    {
        _selectedObj.SetActive(aValue);
        // Any toggle, on or off, sets the dirty flag, and nothing in this class clears it.
        _dirty = true;
    }

    private bool _dirty = false;
    public bool IsDirty
    {
        get
        {
            return _dirty;
        }
    }

    public void SetColor(Color aColor)
    {
        foreach (Graphic t in _coloredObjs)
        {
            t.color = aColor;
        }
    }

    public void SetNum(int aNum)
    {
        _num.text = aNum.ToString();
    }

    /// <summary>
    /// Only _image changes here; the tint that SetColor gave _coloredObjs is left as it is.
    /// </summary>
    public void SetSelected(bool aValue)
    {
        _image.color = aValue ? _selectedColor : _unselectedColor;
    }
}

/*
 * Shows how many of a unit's five cards are unlocked, as text like "3/5" and as a star fill. It
 * refreshes on enable, when Unit is set and when save data is reset.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins.Options;
using TMPro;

public class CardsCounter : MonoBehaviour
{
    private const int CARDS_PER_UNIT = 5;

    [SerializeField]
    private int _unit;
    [SerializeField]
    private TextMeshProUGUI _text;
    [SerializeField]
    private UnityEngine.UI.Text _altText;
    [SerializeField]
    private UnityEngine.UI.Image _starImage;

    public int Unit
    {
        get { return _unit; }
        set { _unit = value; SetText(); }
    }

    private void OnEnable()
    {
        SetText();
    }

    private void SetText()
    {
        int count = 0;
        // Each unit owns five consecutive unlock flags starting at 6 + 5 × Unit; Unit 2 checks
        // indices 16 to 20.
        int index = 6 + CARDS_PER_UNIT * Unit;
        for (int i = 0; i < CARDS_PER_UNIT; i++)
        {
            if (CGameSave.Inst.ttData.UnlockedCardIndex[index + i])
            {
                count++;
            }
        }
        if (_text != null)
        {
            _text.text = count.ToString() + "/" + CARDS_PER_UNIT.ToString();
        }
        else if(_altText != null)
        {
            _altText.text = count.ToString() + "/" + CARDS_PER_UNIT.ToString();
        }
        // Float division gives a fill between 0 and 1, e.g. 3 cards → 0.6.
        _starImage.fillAmount = count / (float)CARDS_PER_UNIT;
    }

    private void Awake()
    {
        // Removing first keeps exactly one subscription even if the handler was already added.
        SaveData.onReset -= OnReset;
        SaveData.onReset += OnReset;
    }

    private void OnDestroy()
    {
        SaveData.onReset -= OnReset;
    }

    private void OnReset()
    {
        SetText();
    }

}

using TMPro;
using UnityEngine;

/// <summary>The book's header for the page shown: its title and its number in the unit.</summary>
public class DropMenu : MonoBehaviour
{
    public static DropMenu Inst { get; private set; }

    [SerializeField] private TextMeshProUGUI _title;
    [SerializeField] private TextMeshProUGUI _number;

    void Awake()
    {
        Inst = this;
    }

    public void SetPage(TemplateBase aPage)
    {
        _title.text = aPage.pageTitle;
        _number.text = (aPage.Page + 1) + " / " + GlobalValues.currentUnit.PageCount;
    }
}

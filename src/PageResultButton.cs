/*
 * Fills one search-result row for a single page and opens the book at that page when clicked.
 * SetData formats the title, tag line and snippet, and keeps the course, the unit and the
 * zero-based page number. GoToPage hands these to MainMenu.LoadBookFromSearch, which stores the
 * page and loads the book.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

public class PageResultButton : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI pageTitleMesh;
    [SerializeField]
    private TextMeshProUGUI pageSnippetMesh;
    [SerializeField]
    private TextMeshProUGUI pageTagMesh;
    private CCourse _course;
    private CCourse.Unit _unit;
    private int _pageNumber;
    [SerializeField]
    private string defaultTagText = "Etiquetado bajo <b>";

    [SerializeField]
    private float heightLossWithoutTag = 30f;

    public void SetData(int pageNumber, string pageTitle, string pageSnippet, string pageTag, CCourse course, CCourse.Unit unit)
    {
        _pageNumber = pageNumber;

        // Num a string
        string tPageNumString = (_pageNumber + 1).ToString();
        if (tPageNumString.Length == 1)
        {
            tPageNumString = "0" + tPageNumString;
        }

        // Texto
        pageTitleMesh.text = "<b>" + pageTitle + " - </b>Pág. " + tPageNumString;

        // Tags
        if(pageTag.Length > 3)
        {
            pageTagMesh.text = defaultTagText + pageTag;
        } else
        {
            pageTagMesh.gameObject.SetActive(false);
            // With no tag, the row's bottom edge moves up by heightLossWithoutTag, so the row gets
            // shorter by that amount.
            RectTransform rt = transform as RectTransform;
            rt.offsetMin = new Vector2(rt.offsetMin.x, rt.offsetMin.y + heightLossWithoutTag);
        }

        // Snippets
        pageSnippetMesh.text = pageSnippet;

        // Referencias para navegar a la página:
        _course = course;
        _unit = unit;
    }

    public void GoToPage()
    {
        MainMenu.Inst.LoadBookFromSearch(_unit, _course, _pageNumber);
    }
}

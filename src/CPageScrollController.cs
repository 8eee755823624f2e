/*
 * Drives a scrollable row of numbered page icons for CBook: SetPages builds one icon per page,
 * labeled from 1, whose click changes to that page, and selects the first; when scrolling stops,
 * the selected icon's index becomes the book's page.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class CPageScrollController : MonoBehaviour
{
    [SerializeField] private ScrollControl _control;
    [SerializeField] private GameObject _pageIconPref;

    public void SetPages(int aLength)
    {
        for (int i = 0; i < aLength; ++i)
        {
            GameObject tIcon = Instantiate(_pageIconPref, _control.Content, false);

            tIcon.GetComponentInChildren<TextMeshProUGUI>().text = (i + 1).ToString();

            // Copied so each listener keeps its own page index.
            int tPage = i;
            tIcon.GetComponent<Button>().onClick.AddListener(() => { CBook.Inst.ChangePage(tPage); });
        }

        _control.Select(0);
    }

    public void OnScrollStop()
    {
        CBook.Inst.ChangePage(_control.GetCurrentSelected());
    }

    public void SelectPage(int aPage)
    {
        _control.Select(aPage);
    }

    public void EnableScrolling()
    {
        _control.enabled = true;
    }

    public void DisableScrolling()
    {
        _control.enabled = false;
    }
}

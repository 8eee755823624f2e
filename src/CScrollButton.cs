/*
 * Moves a ScrollRect's normalized position by a fixed step along the configured axis each time
 * Scroll is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class CScrollButton : MonoBehaviour {

    [SerializeField]
    private bool verticalScrolling;

    [SerializeField]
    private ScrollRect scrollPage;

    [SerializeField]
    private float amountToScroll = 0.1f;

    private void Start()
    {
        Debug.Log("1");
    }
    public void Scroll()
    {
        // In a ScrollRect a vertical value of 1 is the top, so positive steps scroll upward.
        if (verticalScrolling)
        {
            scrollPage.verticalNormalizedPosition += amountToScroll;
        }
        else
        {
            scrollPage.horizontalNormalizedPosition += amountToScroll;
        }
    }
}

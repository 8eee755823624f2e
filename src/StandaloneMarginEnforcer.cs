/*
 * Shrinks each direct child of marginsToChange by the standalone margin percentage of screen
 * width; each call shrinks them again.
 */
using UnityEngine;

public class StandaloneMarginEnforcer : MonoBehaviour
{
    [SerializeField]
    RectTransform marginsToChange;

    public void Enforce()
    {
        foreach (RectTransform child in marginsToChange.transform)
        {
            child.sizeDelta = new Vector2(child.sizeDelta.x - Screen.width * GlobalValues.Inst._standaloneMarginPercent/100, child.sizeDelta.y);
        }
    }
}

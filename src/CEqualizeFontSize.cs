/*
 * Gives a group of TextMeshPro texts one shared font size. Each text is auto-sized once to find
 * the size that fits it. Those sizes are clamped to the narrowest common min/max range and
 * averaged. The average is then applied to all of them with auto-sizing switched off.
 */
using UnityEngine;
using TMPro;

public class CEqualizeFontSize : MonoBehaviour {

    [SerializeField]
    private TextMeshProUGUI[] _texts;

    void OnEnable()
    {
        FixSize();
    }

    public void FixSize()
    {
        float pMinSize = 0f;
        float pMaxSize = float.PositiveInfinity;

        float pFinalSize = 0f;

        //Getting meshes info
        for (int i = 0; i < _texts.Length; i++)
        {
            TextMeshProUGUI item = _texts[i];
            item.enableAutoSizing = true;
            // ForceMeshUpdate runs the auto-size pass now, so fontSize already holds each fitted
            // size when the next loop reads it.
            item.ForceMeshUpdate();
        }

        for (int i = 0; i < _texts.Length; i++)
        {
            TextMeshProUGUI item = _texts[i];
            if (item.fontSizeMin > pMinSize)
            {
                pMinSize = item.fontSizeMin;
            }
            if (item.fontSizeMax < pMaxSize)
            {
                pMaxSize = item.fontSizeMax;
            }
            float itemSize = item.fontSize;
            if (itemSize < pMinSize)
            {
                itemSize = pMinSize;
            }
            else if (itemSize > pMaxSize)
            {
                itemSize = pMaxSize;
            }
            pFinalSize += itemSize;
        }
        // With an empty array this division gives NaN, but the loop below then assigns it to no
        // text.
        pFinalSize /= _texts.Length;

        for (int i = 0; i < _texts.Length; i++)
        {
            TextMeshProUGUI item = _texts[i];
            item.enableAutoSizing = false;
            item.fontSize = pFinalSize;
        }
    }

}

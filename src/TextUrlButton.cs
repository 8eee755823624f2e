/*
 * A button handler that opens the text of `_text` as a URL.
 */
using UnityEngine;


public class TextUrlButton : TextElement
{
    public void GoTo()
    {
        Application.OpenURL(_text.text);
    }
}

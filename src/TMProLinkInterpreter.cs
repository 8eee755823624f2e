/*
 * Turns taps on links in the attached TextMeshPro text into actions. Each frame while active, a
 * new touch is hit-tested against the text's links; a "pag:" link ID is parsed into a page number
 * for the book, and any other non-empty ID is opened as a URL.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TMProLinkInterpreter : MonoBehaviour
{
    private TextMeshProUGUI _text;
    private Camera _camera;
    private Camera Cam
    {
        get
        {
            // The camera is looked up from the parent Canvas on first use and cached once it is
            // non-null.
            if (_camera == null)
            {
                _camera = GetComponentInParent<Canvas>().worldCamera;
            }
            return _camera;
        }
    }
    public bool active = true;

    private void Awake()
    {
        _text = GetComponent<TextMeshProUGUI>();
    }

    private void Update()
    {
        if (!active)
        {
            return;
        }
        if (CTouchInputControl.GetOneTouchDown())
        {
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(_text, CTouchInputControl.GetOneTouchPos(), Cam);

            // A negative index means the touch hit no link.
            if (linkIndex >= 0)
            {
                TMP_LinkInfo linkInfo = _text.textInfo.linkInfo[linkIndex];
                string linkID = string.Empty;
                // Builds the ID from the first linkIdLength characters of the link's ID buffer.
                for (int i = 0; i < linkInfo.linkIdLength; i++)
                {
                    linkID += linkInfo.linkID[i];
                }
                if (linkID.Length > 0)
                {
                    if (linkID.Contains("pag:"))
                    {
                        // Drops the first four characters, so "pag:12" becomes "12" and the book
                        // gets page 11.
                        linkID = linkID.Remove(0, 4);
                        int r = 0;
                        bool success = int.TryParse(linkID, out r);
                        if (success)
                        {
                            CBook.Inst.ChangePage(r - 1, false, false);
                        }
                        else
                        {
                            print("Link a página incorrecto: " + linkID);
                        }
                    }
                    else
                    {
                        Application.OpenURL(linkID);
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// Only gates this component's Update; the GameObject stays enabled.
    /// </summary>
    public void SetActive(bool aActive)
    {
        active = aActive;
    }
}

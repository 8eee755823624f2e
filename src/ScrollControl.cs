using UnityEngine;

public class ScrollControl : MonoBehaviour
{
    // Body: issue "Book reader: the book scene, XMLInterpreter and the page elements".
    public RectTransform Content;

    public void Select(int aIndex) { }
    public int GetCurrentSelected() { return 0; }
}

using UnityEngine;

public class CBookMenu : MonoBehaviour
{
    // Body: issue "Book reader: the book scene, XMLInterpreter and the page elements".
    public static CBookMenu Inst { get; private set; }

    public void DisableMenuButton() { }
    public void EnableMenuButton() { }
    public void Clear() { }
    public CBookMenuButton GetButton(string aType) { return null; }
    public void SortContent() { }
}

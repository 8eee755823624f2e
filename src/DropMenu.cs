using UnityEngine;

public class DropMenu : MonoBehaviour
{
    // Body: issue "Book reader: the book scene, XMLInterpreter and the page elements".
    public static DropMenu Inst { get; private set; }

    public void SetPage(TemplateBase aPage) { }
}

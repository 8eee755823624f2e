using UnityEngine;

public class ScrollReachControl : MonoBehaviour
{
    // Body: issue "Book reader: the book scene, XMLInterpreter and the page elements".
    public bool Contained { get; private set; }
    public bool Bottom { get; private set; }
}

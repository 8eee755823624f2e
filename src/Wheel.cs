using UnityEngine;

public class Wheel : MonoBehaviour
{
    // Body: issue "Book reader: the book scene, XMLInterpreter and the page elements".
    public int DiscreteStates { get; set; }

    public float GetAngle() { return 0; }
}

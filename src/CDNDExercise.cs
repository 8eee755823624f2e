using UnityEngine;

public class CDNDExercise : MonoBehaviour
{
    // Body: issue "Book reader: the book scene, XMLInterpreter and the page elements".
    public static CDNDExercise Inst { get; private set; }

    public void SetData(string aText, string aDescription, string aAudio, string[] aExtra) { }
    public void ReloadData() { }
    public void ShakeDropzones(bool aShake) { }
}

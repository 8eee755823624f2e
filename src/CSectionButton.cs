/*
 * Holds a section number and, on Go, has MainMenu load the book at that part.
 */
using UnityEngine;
using UnityEngine.UI;

public class CSectionButton : MonoBehaviour
{
    [SerializeField]
    int _section;

    public void SetData(int aSection)
    {
        _section = aSection;
    }
    public void Go()
    {
        MainMenu.Inst.LoadBookAtPart(_section);
    }
}

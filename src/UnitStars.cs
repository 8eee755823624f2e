using UnityEngine;

public class UnitStars : MonoBehaviour
{
    // Body: issue "Main menu jobs: unit index, opening a book, search, options, data and account actions".
    public int Unit { get; set; }
}

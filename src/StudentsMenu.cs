using UnityEngine;

public class StudentsMenu : MonoBehaviour
{
    // Body: issue "Main menu jobs: unit index, opening a book, search, options, data and account actions".
    public void RefreshList() { }
    public void OnNextClick(CConnection.Profile aProfile) { }
}

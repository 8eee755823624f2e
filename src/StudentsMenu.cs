/*
 * Lists the signed-in teacher's students and shows one student's unit results. RefreshList clears
 * the lines and, only for a teacher, requests the student list. OnGetStudents makes a StudentLine
 * for each array entry and hands it a reference back to this menu. OnNextClick fills the panel
 * with cards and shows it.
 */
using System;
using DoozyUI;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The signed-in teacher's students, one StudentLine each; a line's next button shows that student's results per unit.
/// </summary>
public class StudentsMenu : MonoBehaviour
{
    [SerializeField] private StudentLine _linePrefab;
    [SerializeField] private Transform _linesRoot;
    [SerializeField] private StudentUnitCard _cardPrefab;
    [SerializeField] private Transform _cardsRoot;
    [SerializeField] private UIElement _studentPanel;
    [SerializeField] private TextMeshProUGUI _studentName;

    public void RefreshList()
    {
        Clear(_linesRoot);
        // For a non-teacher the list is just left empty.
        if (CConnection.UserProfile.is_teacher)
        {
            CConnection.Inst.Get(CConnection.StudentsDir[CConnection.UserProfile.id], OnGetStudents);
        }
    }

    private void OnGetStudents(UnityWebRequest aRequest)
    {
        if (aRequest.isNetworkError || aRequest.isHttpError)
        {
            // On a network or HTTP error the list stays empty.
            return;
        }
        foreach (JSONNode tNode in JSON.Parse(aRequest.downloadHandler.text).AsArray)
        {
            StudentLine tLine = Instantiate(_linePrefab, _linesRoot, false);
            tLine.StudentsMenu = this;
            // Each array entry is written back to JSON text so JsonUtility can read it into a
            // Profile.
            tLine.SetData(JsonUtility.FromJson<CConnection.Profile>(tNode.ToString()));
        }
    }

    // One card per unit result, named after the local course that holds the unit when there is one.
    public void OnNextClick(CConnection.Profile aProfile)
    {
        Clear(_cardsRoot);
        _studentName.text = aProfile.first_name + " " + aProfile.last_name;
        CCourse[] tCourses = CCourseRetriever.GetLocalCourses();
        foreach (CConnection.UnitResult tResult in aProfile.results)
        {
            // The first local course holding the unit wins; with none, the course is null and the
            // index is -1.
            CCourse tCourse = Array.Find(tCourses, c => Array.Exists(c.units, u => u.id == tResult.unit));
            int tIndex = tCourse == null ? -1 : Array.FindIndex(tCourse.units, u => u.id == tResult.unit);
            Instantiate(_cardPrefab, _cardsRoot, false).SetData(tIndex, tCourse, tResult.title, tResult.stars, tResult.total, tResult.activities);
        }
        _studentPanel.Show();
    }

    private static void Clear(Transform aRoot)
    {
        foreach (Transform tChild in aRoot)
        {
            // Destroy takes effect at the end of the frame, so iterating the children here is not
            // disturbed.
            Destroy(tChild.gameObject);
        }
    }
}

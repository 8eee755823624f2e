/*
 * Fills one unit summary card with the activity count and the stars earned over the total. The
 * name is the course title plus the unit number from index when a course is given, and unitTitle
 * otherwise.
 */
using UnityEngine;
using TMPro;

public class StudentUnitCard : MonoBehaviour {

    public TextMeshProUGUI ActivityCount;
    public TextMeshProUGUI Time;    
    public TextMeshProUGUI UnitName;    
    public TextMeshProUGUI StarCount;

    internal void SetData(int index, CCourse course, string unitTitle, int stars, int totalStars, int totalActivities)
    {

        ActivityCount.text = string.Empty + totalActivities;
        StarCount.text = string.Empty + stars + "/" + totalStars;
        if (course != null)
        {
            UnitName.text = course.title + " " + UnitButton.GetUnitNumber(index);
        } else
        {
            UnitName.text = unitTitle;
        }
    }
}

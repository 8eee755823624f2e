/*
 * Shows one student's name, score and star fill in a list row, and passes a click on to
 * StudentsMenu with that student's profile. initialize runs only once, from Awake or from the
 * first SetData, and saves the name text as a template and the star mask's full size.
 */
using UnityEngine;
using TMPro;

public class StudentLine : MonoBehaviour {

    private CConnection.Profile profile;
    public TextMeshProUGUI Name;
    public TextMeshProUGUI Score;
    public RectTransform StarFullMask;
    private string textTemplate;
    public StudentsMenu StudentsMenu;
    private bool initialized;
    private Vector2 startDelta;

    void Awake() {
        initialize();
    }

    private void initialize()
    {
        if (initialized)
            return;

        startDelta = StarFullMask.sizeDelta;
        textTemplate = Name.text;

        initialized = true;
    }

    public void SetData(CConnection.Profile profile) {

        initialize();

        // Pairs activities played with total_stars / 3 using integer division, so 10 total stars
        // gives 3.
        Score.text = string.Empty + profile.activities_played + "/" + profile.total_stars / 3;

        // La máscara -puesta en false en inspector- es la cantidad de estrellas llenas
        StarFullMask.sizeDelta = new Vector2(startDelta.x, profile.total_stars == 0 ? 0 : startDelta.y * ((float)profile.earned_stars / (float)profile.total_stars));

        this.profile = profile;
        Name.text = textTemplate.Replace("<nombre>", profile.first_name).Replace("<apellido>", profile.last_name);
    }

    public void OnNextClick()
    {
        StudentsMenu.OnNextClick(profile);
    }
}

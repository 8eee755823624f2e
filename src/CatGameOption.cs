/*
 * An answer button that shows its text, remembers whether it is the right answer and passes clicks
 * to CatGameManager.Game.TryOption. Correct and Wrong place the matching particle prefab at the
 * button's x and y.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CatGameOption : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI _text;
    [SerializeField]
    private GameObject particleCorrect;
    [SerializeField]
    private GameObject particleWrong;
    /// <summary>
    /// Particles use this fixed z, -1 by default, instead of the button's own depth.
    /// </summary>
    [SerializeField]
    private float particlePosition = -1.0f;
    private bool correct;


    public void SetText(string text, bool correct) {
        _text.text = text;
        this.correct = correct;
    }

    public void Click() {
        CatGameManager.Game.TryOption(this);
    }

    public bool IsCorrect() {
        return correct;
    }

    public void Correct() {
        Vector3 particlePoint = new Vector3(this.transform.position.x, this.transform.position.y, particlePosition);
        Instantiate(particleCorrect, particlePoint, Quaternion.identity);
    }

    public void Wrong() {
        Vector3 particlePoint = new Vector3(this.transform.position.x, this.transform.position.y, particlePosition);
        Instantiate(particleWrong, particlePoint, Quaternion.identity);
    }
}

/*
 * Shows an option string in its TextMeshProUGUI label and keeps the same string readable through
 * Option.
 */
using UnityEngine;
using TMPro;

public class VocabularyOption : MonoBehaviour
{
    public TextMeshProUGUI Text;
    public string Option { get; private set; }

    public void SetOption(string text) {
        Text.text = text;
        Option = text;
    }
}

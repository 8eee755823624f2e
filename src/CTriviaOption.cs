/*
 * Shows one answer choice and, when selected, tells the question panel whether it is correct.
 */
using UnityEngine;
using TMPro;

public class CTriviaOption : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _text;

    private bool _correct;

    public void SetOption(string aOption, bool aCorrect)
    {
        _text.text = aOption;
        _correct = aCorrect;
    }

    public void Select()
    {
        CQuestionPanel.Inst.Select(_correct);
    }
}

using UnityEngine;

public class TrueFalseManager : GameManager
{
    // Body: issue "Missing game managers: TrueFalseManager, CatGameManager, PuzzleGameManager, MemoryManager, NotificationTetris".
    public static TrueFalseManager Game { get; private set; }

    public string GetRightText() { return null; }
    public string GetLeftText() { return null; }
    public void CardSelected(bool aCorrect, bool aTried) { }
    public Vector3 BottomPosition() { return Vector3.zero; }
}

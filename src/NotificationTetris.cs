using UnityEngine;

public class NotificationTetris : GameManager
{
    // Body: issue "Missing game managers: TrueFalseManager, CatGameManager, PuzzleGameManager, MemoryManager, NotificationTetris".
    public float GetBottom() { return 0; }
    public void MoveUp(NotificationElement aElement) { }
    public float GetHalfWidth() { return 0; }
    public void Swiped(NotificationElement aElement, bool aCorrect) { }
    public Vector3 GetRightDock() { return Vector3.zero; }
    public Vector3 GetLeftDock() { return Vector3.zero; }
    public void Unselected() { }
}

using UnityEngine;

public class CatGameManager : GameManager
{
    // Body: issue "Missing game managers: TrueFalseManager, CatGameManager, PuzzleGameManager, MemoryManager, NotificationTetris".
    public static CatGameManager Game { get; private set; }

    public void TryOption(CatGameOption aOption) { }
}

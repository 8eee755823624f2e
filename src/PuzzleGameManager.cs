using UnityEngine;

public class PuzzleGameManager : GameManager
{
    // Body: issue "Missing game managers: TrueFalseManager, CatGameManager, PuzzleGameManager, MemoryManager, NotificationTetris".
    public static PuzzleGameManager Game { get; private set; }
}

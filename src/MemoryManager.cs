using UnityEngine;

public class MemoryManager : GameManager
{
    // Body: issue "Missing game managers: TrueFalseManager, CatGameManager, PuzzleGameManager, MemoryManager, NotificationTetris".
    public class CardData
    {
        public Sprite image;
    }
}

using System;
using UnityEngine;

public class CardObject : MonoBehaviour
{
    // Body: issue "Missing game managers: TrueFalseManager, CatGameManager, PuzzleGameManager, MemoryManager, NotificationTetris".
    public void Show(bool aAnimate, Action aDone) { }
    public void Hide(bool aAnimate, Action aDone) { }
    public bool IsHidden() { return false; }
    public bool IsShown() { return false; }
}

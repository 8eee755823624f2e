/*
 * Click handler that tells MainMenu to load the game.
 */
using UnityEngine;

public class CardGameButton : MonoBehaviour {

    public void Click()
    {
        MainMenu.Inst.LoadGame();
    }
}

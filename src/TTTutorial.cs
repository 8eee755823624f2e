/*
 * Finishes the loading screen when the tutorial scene starts and returns to the deck scene on the
 * back button.
 */
using UnityEngine;

public class TTTutorial : MonoBehaviour
{
    void Start()
    {
        LoadingScreen.DoneLoading();
    }

    public void OnBackClick()
    {
        LoadingScreen.Load(GlobalValues.DeckScene);
    }
}

/*
 * A final page whose Start runs LoadCards unless _notRunOnStart is set. LoadCards shows every
 * no-cards object and hides every cards object, while the two navigation methods pass control to
 * GlobalValues.LoadMainMenu or to LoadingScreen with the deck scene.
 */
using UnityEngine;
using RhoTools;
using Omnibus;
using Omnibus.UserData;

public class FinalPage : TemplateBase
{
    [SerializeField] private CardData _cardsData;
    [SerializeField] private BossData _bossData;
    [SerializeField] private GameObject _cardPrefab;
    [SerializeField] private Transform _cardRoot;

    [SerializeField] private bool _notRunOnStart;
    [SerializeField] private bool _ignoreNotUnlocked;

    [SerializeField] private GameObject[] _noCardsObjects;
    [SerializeField] private GameObject[] _cardsObjects;

    private void Start()
    {
        if(_notRunOnStart)
        {
            return;
        }

        LoadCards();
    }

    /// <summary>
    /// Can also be called from outside when Start skipped it, and the result is the same each time.
    /// </summary>
    public void LoadCards()
    {
        for(int i = 0; i < _noCardsObjects.Length; ++i)
        {
            _noCardsObjects[i].SetActive(true);
        }

        for(int i = 0; i < _cardsObjects.Length; ++i)
        {
            _cardsObjects[i].SetActive(false);
        }
    }

    public void GoToMainMenu()
    {
        GlobalValues.LoadMainMenu();
    }

    public void GoToGame()
    {
        LoadingScreen.Load(GlobalValues.DeckScene);
    }
}

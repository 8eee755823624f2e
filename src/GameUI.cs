/*
 * Drives the in-game interface: star results, victory text and sound, card-reward messages, pause,
 * confirmation and end-game menus, the help screen, and moving on to the next game, the deck scene
 * or the book. Awake publishes the instance through Inst and hooks the end-game menu's animation
 * events so _endMenuState tracks whether that menu is up. ApiStart turns every menu on and then
 * hides it, and caches the help root's UIElement. Most button handlers put their work off through
 * GlobalValues.ExecuteNextFrame. Once Next starts loading a game, _disableMenu makes Restart and
 * Next do nothing.
 */
using System.Linq;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using RhoTools.Audio;

public class GameUI: MonoBehaviour
{
    /// <summary>
    /// Earned stars are tinted white and the rest made clear by SetScore1.
    /// </summary>
    [SerializeField] Image[] _stars;
    /// <summary>
    /// Indexed by star count minus one, so element 0 is the text for a one-star result.
    /// </summary>
    [SerializeField] string[] _victoryStrings;
    [SerializeField] AudioClip[] _victoryClips;
    [SerializeField] TextMeshProUGUI _victoryText;
    [SerializeField] FeedbackSystem _feedbackSystem;
    [SerializeField] UIElement _endGameMenu;
    /// <summary>
    /// Hidden at ApiStart and switched together by ShowOnlyOnPlayElements and
    /// HideOnlyOnPlayElements.
    /// </summary>
    [SerializeField] UIElement[] _onlyOnPlayElements;

    [SerializeField] Image _topBar;
    [SerializeField] Transform _gameRoot;
    [SerializeField] Transform _helpRoot;
    [SerializeField] UIElement _confirmationMenu;
    public CardData CardsData;
    public BossData BossData;
    public GameObject CardUnlocked;
    [SerializeField] GameObject _noCardUnlocked;
    [SerializeField] UIElement _summaryMenu;

    [SerializeField] UIElement _cardMenu;
    [SerializeField] GameObject cardPrefab;
    [SerializeField] Transform cardHolder;

    /// <summary>
    /// Help screen instance, created by the first SetHelpScreen call and reused by later ones.
    /// </summary>
    GameObject _helpObj;

    public static GameUI Inst { get; private set; }
    public FeedbackSystem feedbackSystem
    {
        get { return _feedbackSystem; }
    }
    /// <summary>
    /// True from the start of the end-game menu's show animation until its hide animation finishes,
    /// through the listeners added in Awake.
    /// </summary>
    bool _endMenuState;
    UIElement _helpRootElement;

    /// <summary>
    /// Set only when Next begins loading the following game; from then on Restart and Next return
    /// at once.
    /// </summary>
    bool _disableMenu;

    void Awake()
    {
        Inst = this;
        // Both flags are switched on so that the two listeners added below are called.
        _endGameMenu.useInAnimationsStartEvents = true;
        _endGameMenu.useOutAnimationsFinishEvents = true;
        _endGameMenu.onInAnimationsStart.AddListener(OnEndGameMenuShow);
        _endGameMenu.onOutAnimationsFinish.AddListener(OnEndGameMenuHide);

        _disableMenu = false;
    }

    /// <summary>
    /// Each menu object is activated before Hide so it starts in the hidden state yet stays active.
    /// This is also where _helpRootElement is cached, so it must run before SetHelpScreen,
    /// ShowHelpScreen or HideHelpScreen.
    /// </summary>
    void ApiStart()
    {
        _endGameMenu.gameObject.SetActive(true);
        _endMenuState = false;
        _endGameMenu.Hide(true);

        _helpRootElement = _helpRoot.GetComponent<UIElement>();

        CardUnlocked.SetActive(false);
        _noCardUnlocked.SetActive(false);

        _confirmationMenu.gameObject.SetActive(true);
        _confirmationMenu.Hide(true);

        _summaryMenu.gameObject.SetActive(true);
        _summaryMenu.Hide(true);

        _cardMenu.gameObject.SetActive(true);
        _cardMenu.Hide(true);

        for (int i = 0; i < _onlyOnPlayElements.Length; i++)
        {
            _onlyOnPlayElements[i].Hide(true);
        }
    }

    public void ShowOnlyOnPlayElements()
    {
        for (int i = 0; i < _onlyOnPlayElements.Length; i++)
        {
            _onlyOnPlayElements[i].Show(false);
        }
    }
    public void HideOnlyOnPlayElements()
    {
        for (int i = 0; i < _onlyOnPlayElements.Length; i++)
        {
            _onlyOnPlayElements[i].Hide(false);
        }
    }

    public void Pause()
    {
        GlobalValues.ExecuteNextFrame(() =>
        {
            GameManager.Inst.ShowPause();
        }, 1);
    }

    public void UnPause()
    {
        GameManager.Inst.HidePause();
    }

    public void Close()
    {
        GlobalValues.ExecuteNextFrame(() =>
        {
            GlobalValues.startInPage = true;
            GlobalValues.LoadBook(GlobalValues.BookUnit);
        }, 1);
    }

    public void ShowConfirmationMenu()
    {
        GlobalValues.ExecuteNextFrame(() =>
        {
            _confirmationMenu.gameObject.SetActive(true);
            _confirmationMenu.Show(false);
            // A time scale of 0 freezes time-scaled updates while the confirmation menu is open;
            // Resume sets it back to 1.
            Time.timeScale = 0;
        }, 1);
    }

    public void Resume()
    {
        Time.timeScale = 1;
    }

    public void Restart()
    {
        if (_disableMenu)
        {
            return;
        }
        GameManager.Inst.Restart();
        // The end-game menu is hidden only while _endMenuState says it is up.
        if (_endMenuState)
        {
            _endGameMenu.Hide(false);
        }

    }

    public void SetScore1(int stars)
    {
        // For example, with stars = 2 and three images, images 0 and 1 turn white, image 2 turns
        // clear, and the text becomes _victoryStrings[1].
        for (int i = 0; i < stars; i++)
        {
            _stars[i].color = Color.white;
        }

        for (int i = stars; i < _stars.Length; i++)
        {
            _stars[i].color = Color.clear;
        }

        _victoryText.text = _victoryStrings[stars - 1];
        // Stored for PlayVictoryClip, which uses the same stars minus one index, so SetScore1 has
        // to run first.
        _score = stars;
    }

    int _score;

    public void PlayVictoryClip()
    {
        AudioManager.PlayFX(_victoryClips[_score - 1], false, 128);
    }

    void OnEndGameMenuShow()
    {
        _endMenuState = true;
    }

    void OnEndGameMenuHide()
    {
        _endMenuState = false;
    }



    public void ShowCardUnlocked(int index)
    {
        CardUnlocked.SetActive(true);
        _noCardUnlocked.SetActive(false);
        // The new card is stretched over its parent by setting anchors 0 to 1 with zero offsets.
        // Its data is the pool entry whose id equals index; LINQ First throws if no entry matches.
        var go = GameObject.Instantiate(cardPrefab);
        var card = go.GetComponent<TTCard>();

        var rtransform = card.GetComponent<RectTransform>();
        rtransform.anchorMin = Vector3.zero;
        rtransform.anchorMax = Vector3.one;
        rtransform.offsetMin = Vector3.zero;
        rtransform.offsetMax = Vector3.zero;
        var cardData = GlobalValues.Inst.GetCardData().pool.First(c=>c.id == index);
        card.SetData(cardData, true);
        // Passing false keeps the stretch layout relative to cardHolder. The Drag component is
        // then turned off so the shown card cannot be dragged.
        card.transform.SetParent(cardHolder, false);
        card.GetComponentInChildren<Drag>().enabled = false;
    }

    public void ShowCardCollectionFull()
    {
        // Hides both messages, just as HideCardMessage does.
        CardUnlocked.SetActive(false);
        _noCardUnlocked.SetActive(false);
    }

    public void ShowCardAlreadyUnlocked()
    {
        CardUnlocked.SetActive(false);
        _noCardUnlocked.SetActive(true);
    }

    public void HideCardMessage()
    {
        CardUnlocked.SetActive(false);
        _noCardUnlocked.SetActive(false);
    }

    public void HideEndGameMenu()
    {
        // The argument is true when the menu is not marked as shown, and false while it is.
        _endGameMenu.Hide(!_endMenuState);
    }

    public void ShowEndGameMenu()
    {
        _endGameMenu.gameObject.SetActive(true);
        _endGameMenu.Show(false);
    }

    public void SetTopBarColor(Color aColor)
    {
        _topBar.color = aColor;
    }

    public void Next()
    {
        if (_disableMenu) return;
        GlobalValues.ExecuteNextFrame(() =>
        {
            // For example, with GamesLength 5, going from 3 to 4 loads the scene that CBook gives
            // for the game type, while going from 4 to 5 calls Close and returns to the book.
            GlobalValues.currentGame++;
            if (GlobalValues.currentGame < GlobalValues.GamesLength)
            {
                int gameIndex = CBook.Inst.GetGameScene(GlobalValues.GameData.type);
                LoadingScreen.Load(gameIndex, true, null);
                _disableMenu = true;
            }
            else
            {
                Close();
            }
        }, 1);
    }

    public void GoToGame()
    {
        GlobalValues.ExecuteNextFrame(() =>
        {
            LoadingScreen.Load(GlobalValues.DeckScene, true, null);
        }, 1);
    }

    public void SetUIGame(RectTransform aGame)
    {
        // After reparenting, the anchors are set to 0 and 1 and the offsets zeroed so the game
        // fills _gameRoot.
        aGame.SetParent(_gameRoot);
        aGame.anchorMin = Vector2.zero;
        aGame.anchorMax = Vector2.one;
        aGame.offsetMin = Vector2.zero;
        aGame.offsetMax = Vector2.zero;
    }

    public void SetHelpScreen(GameObject aPrefab)
    {
        // aPrefab is only used on the first call; later calls reset and show the existing
        // instance.
        if (_helpObj == null)
        {
            _helpObj = Instantiate(aPrefab, _helpRoot, false);
        }

        // Resets position, offsets, scale and rotation so the help object fills _helpRoot.
        RectTransform temp = _helpObj.GetComponent<RectTransform>();
        temp.anchoredPosition = Vector2.zero;
        temp.offsetMax = Vector2.zero;
        temp.offsetMin = Vector2.zero;
        temp.localScale = Vector3.one;
        temp.rotation = Quaternion.identity;

        _helpRootElement.Show(false);
    }

    public void HideHelpScreen()
    {
        _helpRootElement.Hide(false);
    }

    public void ShowHelpScreen()
    {
        _helpRootElement.Show(false);
    }

    public void ShowCardMenu()
    {
        GlobalValues.ExecuteNextFrame(() =>
        {
            _cardMenu.gameObject.SetActive(true);
            _cardMenu.Show(false);
        }, 1);
    }

    public void GoToTasks()
    {
        GlobalValues.ExecuteNextFrame(() =>
        {
            // Unlike Close, this moves the book one page forward before reloading the unit.
            GlobalValues.bookPage++;
            GlobalValues.startInPage = true;
            GlobalValues.LoadBook(GlobalValues.BookUnit);
        }, 1);
    }
}

/*
 * A book page that launches a game. Loading finishes as soon as the base load completes, and
 * showing the page hides the book's bottom shadow. Button handlers go to the main menu, the deck
 * scene, the previous or next page, or the game scene for the current game type. Play does its
 * work one frame later, and the `_loaded` flag stops the same page from scheduling that scene load
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameContent : TemplateBase
{
    [SerializeField]
    Image _image;

    [SerializeField]
    RectTransform _content;

    public const string GAME = "type";
    public const string CONTENT = "content";

    bool _loaded;

    protected override void Awake()
    {
        base.Awake();
        _loaded = false;
        _rotate = true;
        // The width is captured once, before any margin is applied. CalculateStandaloneMargins
        // therefore always subtracts from the original width rather than shrinking the content
        // again on each call.
        originalSize = _content.sizeDelta;
    }

    Vector2 originalSize;
    public override void Load(int aPage, CCourse.Page aData, int aProgression)
    {
        base.Load(aPage, aData, aProgression);

        DoneLoading = true;
    }

    public override void OnShow()
    {
        base.OnShow();

        HideBottomShadow();
    }

    public void GoToMainMenu()
    {
        GlobalValues.LoadMainMenu();
    }

    public void GoToGame()
    {
        LoadingScreen.Load(GlobalValues.DeckScene);
    }

    public void PreviousPage()
    {
        CBook.Inst.ResumePagination();
        CBook.Inst.OnPrevious();
    }

    public void NextPage()
    {
        CBook.Inst.ResumePagination();
        CBook.Inst.OnNext();
    }

    public void Play()
    {
        if (!_loaded)
        {
            GlobalValues.ExecuteNextFrame(() =>
            {
                // This runs on the next frame. Pagination is stopped, the game scene is looked up
                // from the current game type, and the book camera is turned off before `_loaded`
                // blocks further plays.
                GlobalValues.currentGame = 0;
                CBook.Inst.StopAll();
                int scene = CBook.Inst.GetGameScene(GlobalValues.GameData.type);
                LoadingScreen.Load(scene);
                GlobalValues.loadGames = true;
                CBook.Inst.SetCameraActive(false);
                _loaded = true;
            });
        }
    }

    public void CalculateStandaloneMargins()
    {
        // The content width shrinks by a percentage of the screen width, while the height keeps
        // its original value. Example: original width 1000, screen width 1920 and a margin of 5
        // give 1000 - 96 = 904.
        _content.sizeDelta = new Vector2(originalSize.x - Screen.width * GlobalValues.Inst._standaloneMarginPercent / 100f, originalSize.y);
    }
}

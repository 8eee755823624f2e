/*
 * Builds the scrolling list of game buttons for the current unit and shows the unit's star rating.
 * Start is a coroutine: it creates one GameButton per game with separators between them and fills
 * the stars. It then waits frames around a forced layout rebuild before resetting the scroll
 * position. Reload refreshes the existing buttons and the stars, and CheckForScroll leaves
 * scrolling on only when the vertical scrollbar shows.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

using UnityEngine.Rendering;
using UnityEngine.UI;

public class GamesStartMenu: MonoBehaviour
{
    [SerializeField] RectTransform _root;
    [SerializeField] GameObject _gameButton;
    [SerializeField] GameObject _separator;
    [SerializeField] Image[] _unitStars;
    [SerializeField] Sprite _emptyStar;
    [SerializeField] Sprite _wholeStar;
    [SerializeField] ScrollRect _scrollView;

    GameButton[] _buttonList;
    IEnumerator Start()
    {

        _buttonList = new GameButton[GlobalValues.GamesLength];
        // The loop stops one game early so separators go only between buttons; three games give
        // button, separator, button, separator, button.
        for (int i = 0; i < GlobalValues.GamesLength - 1; i++)
        {
            CCourse.Game data = GlobalValues.GamesList[i];
            GameButton button = Instantiate(_gameButton, _root, false).GetComponent<GameButton>();
            button.Load(data, i);
            _buttonList[i] = button;
            if (_separator != null)
            {
                Instantiate(_separator, _root, false);
            }
        }

        CCourse.Game lastGameData = GlobalValues.GamesList[GlobalValues.GamesLength - 1];
        GameButton lastButton = Instantiate(_gameButton, _root, false).GetComponent<GameButton>();
        lastButton.Load(lastGameData, GlobalValues.GamesLength - 1);
        _buttonList[GlobalValues.GamesLength - 1] = lastButton;




        // Each game is worth 3 points. With 4 games the total is 12, so 7 points gives 7/12 × 3 =
        // 1.75, floored to 1 star, and 12 points gives 3 stars.
        float totalScore = GlobalValues.GamesLength * 3;
        int points = CGameSave.Inst.UnitScore(GlobalValues.currentUnit.id);
        float score = (float)points / totalScore;
        int stars = Mathf.FloorToInt(Mathf.Clamp01(score) * 3);
        for (int i = 0; i < stars; i++)
        {
            _unitStars[i].sprite = _wholeStar;
        }

        for (int i = stars; i < _unitStars.Length; i++)
        {
            _unitStars[i].sprite = _emptyStar;
        }

        // Waits one frame, rebuilds _root's layout so its size is known, waits again, then sets
        // the content's y position to 0 while keeping x.
        yield return null;
        LayoutRebuilder.ForceRebuildLayoutImmediate(_root);
        yield return null;
        _scrollView.content.anchoredPosition = Vector2.right * _scrollView.content.anchoredPosition.x;
    }

    public void Reload()
    {
        // Relies on _buttonList having been filled by Start.
        for (int i = 0; i < _buttonList.Length; i++)
        {
            CCourse.Game data = GlobalValues.GamesList[i];
            _buttonList[i].Load(data, i);
        }
        
        float totalScore = GlobalValues.GamesLength * 3;
        int points = CGameSave.Inst.UnitScore(GlobalValues.currentUnit.id);
        float score = (float)points / totalScore;
        int stars = Mathf.FloorToInt(Mathf.Clamp01(score) * 3);
        for (int i = 0; i < stars; i++)
        {
            _unitStars[i].sprite = _wholeStar;
        }

        for (int i = stars; i < _unitStars.Length; i++)
        {
            _unitStars[i].sprite = _emptyStar;
        }
    }

    private void OnDestroy()
    {
        
    }

    void OnScreenSizeChange()
    {
        StartCoroutine(CheckForScroll());
    }

    IEnumerator CheckForScroll()
    {
        // Enables the view and jumps to the bottom, since 0 is the bottom in ScrollRect. After
        // three frames the scrollbar's visibility reflects the content, and scrolling stays on
        // only if the scrollbar is active.
        _scrollView.enabled = true;
        _scrollView.verticalNormalizedPosition = 0;
        yield return null;
        yield return null;
        yield return null;
        _scrollView.enabled = _scrollView.verticalScrollbar.gameObject.activeSelf;
    }
}

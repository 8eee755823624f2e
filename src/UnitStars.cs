using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The stars of the unit chosen in the index (MainMenu's unit), from its saved game stars: each game is worth 3.
/// </summary>
public class UnitStars : MonoBehaviour
{
    [SerializeField] private Image[] _stars;
    [SerializeField] private Sprite _emptyStar;
    [SerializeField] private Sprite _wholeStar;

    // The unit's place in its course; the unit itself is the one the index just handed to MainMenu.
    public int Unit
    {
        set
        {
            CCourse.Unit tUnit = MainMenu.Inst.unit;
            float tTotal = tUnit.games.Length * 3;
            int tStars = tTotal > 0 ? Mathf.FloorToInt(Mathf.Clamp01(CGameSave.Inst.UnitScore(tUnit.id) / tTotal) * 3) : 0;
            for (int i = 0; i < _stars.Length; i++)
            {
                _stars[i].sprite = i < tStars ? _wholeStar : _emptyStar;
            }
        }
    }
}

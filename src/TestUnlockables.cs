/*
 * Prints, for units 0 to 3, the unlock result for each score from 0 to three times the unit's game
 * count, as returned by GameManager.GetUnlockableForScore.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestUnlockables : MonoBehaviour
{
    public BossData BossData;
    public CardData CardsData;

    // Start is called before the first frame update
    void Start()
    {
        
        for (int i = 0; i < 4; i++)
        {
            print("******unit " + i);
            List<CardData.Card> cards = CardsData.Unlockables(BossData);

            for (int score = 0; score <= 3 * GlobalValues.UnitGameCount(i); score++)
            {
                GameManager.UnlockablesData unlockablesData = GameManager.GetUnlockableForScore(score, CardsData, BossData, i);
                int index = unlockablesData.unlockedIndex;
                // A negative unlockedIndex prints -1; otherwise the card id is read from the
                // Unlockables list at that index.
                print("score " + score + " index: " + unlockablesData.unlockedIndex + " "  + unlockablesData.unitUnlockables.startIndex + " " + unlockablesData.unitUnlockables.endIndex + " " + (index >= 0 ? cards[index].id : -1));
            }
        }
        
    }


    void Update()
    {
        
    }
}

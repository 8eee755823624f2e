using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every card of the card game: ids run from 1 to the pool's length; one strength (value) for all four sides.
/// </summary>
[CreateAssetMenu(fileName = "CardData", menuName = "Data/Card data")]
public class CardData : ScriptableObject
{
    [Serializable]
    public class Card
    {
        public int id;
        public Sprite image;
        public int value;
        public CardType cardType;
        public bool activityUnlockable;
        public bool newCard;
    }

    // Card backgrounds for the player (0) and the opponent (1).
    [Serializable]
    public class CardType
    {
        public Sprite player1;
        public Sprite player2;
    }

    public Card[] pool;
    public CardType[] types;
    public Sprite pointImage1;
    public Sprite pointImage2;

    public Card CardById(int aId)
    {
        return pool.FirstOrDefault(c => c.id == aId);
    }

    // Cards won by playing activities: the unlockable ones that no boss gives away.
    public List<Card> Unlockables(BossData aBosses)
    {
        return pool.Where(c => c.activityUnlockable && !aBosses.bosses.Any(b => b.cardGift == c.id)).ToList();
    }
}

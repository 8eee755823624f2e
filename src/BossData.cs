/*
 * Editor-created asset listing bosses, each with a name, an integer deck, a profile sprite and a
 * card gift.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BossData", menuName = "Data/Boss data")]
public class BossData : ScriptableObject
{
    [System.Serializable]
    public class Boss
    {
        public string name;
        public int[] deck;
        public Sprite profile;
        public int cardGift;
    }

    public Boss[] bosses;
}

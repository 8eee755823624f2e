/*
 * An asset listing, per tab, the normal and selected sprites and the content prefab.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Tab data")]
public class TabsConfig : ScriptableObject
{
    public Tab[] tabs;

    [System.Serializable]
    public class Tab
    {
        public Sprite normalSprite;
        public Sprite selectedSprite;
        public GameObject content;
    }
}

/*
 * An asset that gathers prefab and template references: type names paired with prefabs, and game
 * entries with a scene asset, scene index and public name. It also holds the activity button,
 * page, basic page and games page references.
 */
using UnityEngine;

public class TemplatePrefabs : ScriptableObject
{
    public TemplatePair[] prefabs;
    public GameName[] games;
    public GameObject activityButtonsPrefab;
    public GameObject pagePrefab;
    public TemplateBase basicPage;
    public GameContent gamesPage;

    [System.Serializable]
    public class TemplatePair
    {
        public string type;
        public GameObject prefab;
    }

    [System.Serializable]
    public class GameName
    {
        public string name;
        public Object sceneAsset;
        public int scene;
        public string publicName;
    }
}

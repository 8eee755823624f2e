// Scenes 7-12: one scene per mini-game type whose manager came with the app; the others are in MissingGameScenes.cs.
public static partial class Scenes
{
    static void GameScene(string aType)
    {
        Common();
        switch (aType)
        {
            default: MissingGameScene(aType); break;
        }
    }
}

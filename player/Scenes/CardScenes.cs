// Scenes 3-6: the card game's boss map, deck editor, tutorial and match.
public static partial class Scenes
{
    static void MapScene() { Common(); }
    static void DeckScene() { Common(); }
    static void CardTutorialScene() { Common(); }
    static void MatchScene() { Common(); }
}

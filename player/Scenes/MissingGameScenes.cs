// Scenes 13-17: truefalse, cat, puzzle, memory and notifications.
public static partial class Scenes
{
    static void MissingGameScene(string aType) { }
}

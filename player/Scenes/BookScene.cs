// Scene 2: the book reader.
public static partial class Scenes
{
    static void BookScene() { Common(); }
}

// Scene 18: the trivia wheel (nothing in the code loads it; the player opens it by name).
public static partial class Scenes
{
    static void TriviaScene() { Common(); }
}

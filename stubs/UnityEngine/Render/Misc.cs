// Stand-in for Unity's ParticleSystem and immediate-mode GUI (nothing is drawn), and for the UnityEngine.Rendering and
// UnityEngine.Animations namespaces, which the code imports without using a member.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public void Play() { }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static void Label(Rect position, string text) { }
        public static void DrawTexture(Rect position, Texture image) { }
    }
}

namespace UnityEngine.Rendering { internal static class Placeholder { } }
namespace UnityEngine.Animations { internal static class Placeholder { } }

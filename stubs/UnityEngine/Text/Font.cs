// Stand-in for UnityEngine.Font and TMPro.TMP_FontAsset: named assets; every font measures alike (see TextLayout).
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font(string name) { this.name = name; }
    }
}

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.ScriptableObject { }
}

// Stand-in for Unity's Material and Shader: a material keeps its shader and a table of named properties.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a shader it cannot find. This stub returns a new Shader with the
        /// given name for any name, and a new one on each call.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var p in source._props) _props[p.Key] = p.Value; }

        T Get<T>(string aName, T aDefault) => _props.TryGetValue(aName, out object v) ? (T)v : aDefault;
        public void SetFloat(string name, float value) => _props[name] = value;
        public void SetTexture(string name, Texture value) => _props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale { get => Get("_MainTex_Scale", Vector2.one); set => _props["_MainTex_Scale"] = value; }
    }
}

// Stand-in for Unity's Texture, Texture2D and Sprite. Art is blank: LoadImage reads only a PNG's or JPEG's size;
// pixels are kept only once SetPixel is called (blank reads white).
using System;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public int width => m_Width;
        public int height => m_Height;
    }

    public class Texture2D : Texture
    {
        Color[] _pixels;
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public Color GetPixel(int x, int y) => _pixels == null ? Color.white : _pixels[Index(x, y)];
        public void SetPixel(int x, int y, Color color)
        {
            if (_pixels == null) { _pixels = new Color[m_Width * m_Height]; Array.Fill(_pixels, Color.white); }
            _pixels[Index(x, y)] = color;
        }
        int Index(int x, int y) => Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1);
        public void Apply() { }

        // Takes the image's size from a PNG's IHDR or a JPEG's SOF segment; false for anything else.
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            int w = 0, h = 0;
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G' && data[12] == 'I' && data[13] == 'H')
            { w = Big(data, 16, 4); h = Big(data, 20, 4); }
            else if (data[0] == 0xFF && data[1] == 0xD8)
                for (int i = 2; i + 9 < data.Length && data[i] == 0xFF; i += 2 + Big(data, i + 2, 2))
                {
                    byte m = data[i + 1];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) { h = Big(data, i + 5, 2); w = Big(data, i + 7, 2); break; }
                }
            if (w <= 0 || h <= 0) return false;
            m_Width = w; m_Height = h; _pixels = null;
            return true;
        }
        static int Big(byte[] d, int at, int n) { int v = 0; for (int i = 0; i < n; i++) v = v << 8 | d[at + i]; return v; }
    }

    public sealed class Sprite : Object
    {
        Texture2D _texture;
        Rect _rect;
        Vector2 _pivot;     // in pixels from the rect's bottom left, as Unity gives it
        float _ppu;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
            new Sprite { _texture = texture, _rect = rect, _pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), _ppu = pixelsPerUnit };

        public Texture2D texture => _texture;
        public Rect rect => _rect;
        public float pixelsPerUnit => _ppu;
        public Bounds bounds => new Bounds((_rect.size * 0.5f - _pivot) / _ppu, _rect.size / _ppu);
    }
}

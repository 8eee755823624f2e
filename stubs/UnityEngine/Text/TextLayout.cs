// Stand-in for the text engines' layout (TMP and UI.Text): one metric for every font, a character 0.5 and a line
// 1.2 font sizes; rich-text tags are not measured (<br> breaks the line), <link> spans are recorded; words wrap to the width.
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;

namespace UnityEngine
{
    internal sealed class TextLayout
    {
        internal struct Link { public string id; public int first, length; }

        public Rect[] boxes;      // each visible character's box, in the rect's local space
        public float width, height, size;
        public readonly List<Link> links = new List<Link>();

        static readonly HashSet<string> Tags = new HashSet<string>(("b i u s color size link br sprite font mark alpha align cspace indent line-height "
            + "line-indent lowercase uppercase smallcaps allcaps material noparse nobr pos space style sub sup voffset width margin rotate strikethrough gradient mspace").Split(' '));

        // aUnit: local units per font-size unit; line advance = line height × aLineMul + aGap; aAlign: x 0 left..1 right, y 0 bottom..1 top.
        internal static TextLayout Make(string aText, bool aRich, FontStyles aStyle, float aSize, float aUnit, float aLineMul, float aGap, float aWrap, Rect aRect, Vector2 aAlign)
        {
            TextLayout t = new TextLayout { size = aSize };
            StringBuilder v = new StringBuilder();
            List<float> f = new List<float>();
            Parse(aText ?? "", aRich, aStyle, v, f, t.links);
            float cw = 0.5f * aSize * aUnit, lh = 1.2f * aSize * aUnit, adv = lh * aLineMul + aGap * aUnit;
            int n = v.Length, ls = 0;
            float[] x = new float[n];
            int[] line = new int[n];
            List<int> starts = new List<int> { 0 };
            float cx = 0;
            for (int i = 0; i < n; i++)
            {
                char c = v[i];
                if (c == '\n') { x[i] = cx; line[i] = starts.Count - 1; cx = 0; starts.Add(ls = i + 1); continue; }
                float w = cw * f[i];
                if (cx + w > aWrap + 0.01f && c != ' ' && i > ls)
                {
                    // Break after the last space of the line, or inside a word longer than the line.
                    int b = i - 1;
                    while (b >= ls && v[b] != ' ') b--;
                    ls = b >= ls ? b + 1 : i;
                    starts.Add(ls);
                    float tShift = ls < i ? x[ls] : cx;
                    for (int j = ls; j < i; j++) { x[j] -= tShift; line[j] = starts.Count - 1; }
                    cx -= tShift;
                }
                x[i] = cx; line[i] = starts.Count - 1; cx += w;
            }
            int tLines = n == 0 ? 0 : starts.Count;
            float[] lw = new float[starts.Count];
            for (int i = 0; i < n; i++) if (!char.IsWhiteSpace(v[i])) lw[line[i]] = Mathf.Max(lw[line[i]], x[i] + cw * f[i]);
            foreach (float w in lw) t.width = Mathf.Max(t.width, w);
            t.height = tLines == 0 ? 0 : lh + (tLines - 1) * adv;
            float tTop = aRect.yMax - (1 - aAlign.y) * (aRect.height - t.height);
            t.boxes = new Rect[n];
            for (int i = 0; i < n; i++)
                t.boxes[i] = new Rect(aRect.xMin + aAlign.x * (aRect.width - lw[line[i]]) + x[i], tTop - line[i] * adv - lh, cw * f[i], lh);
            return t;
        }

        // Visible characters (case styles applied; small caps are 0.8 wide) with their width factors, and the links.
        static void Parse(string s, bool aRich, FontStyles st, StringBuilder v, List<float> f, List<Link> aLinks)
        {
            int tOpen = -1;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\r') continue;
                int e = aRich && c == '<' ? s.IndexOf('>', i + 1) : -1;
                if (e > i + 1)
                {
                    string tag = s.Substring(i + 1, e - i - 1), tName = tag.TrimStart('/').Split('=', ' ')[0].ToLowerInvariant();
                    if (tag[0] == '#' || Tags.Contains(tName))
                    {
                        if (tName == "br") { v.Append('\n'); f.Add(1); }
                        else if (tName == "link" && tag[0] != '/')
                        {
                            aLinks.Add(new Link { id = (tag.Length > 5 ? tag.Substring(5).Trim() : "").Trim('"', '\''), first = v.Length });
                            tOpen = aLinks.Count - 1;
                        }
                        else if (tName == "link") tOpen = Close(aLinks, tOpen, v);
                        i = e;
                        continue;
                    }
                }
                bool tSmall = false;
                if ((st & FontStyles.UpperCase) != 0) c = char.ToUpperInvariant(c);
                else if ((st & FontStyles.LowerCase) != 0) c = char.ToLowerInvariant(c);
                else if ((st & FontStyles.SmallCaps) != 0 && char.IsLower(c)) { c = char.ToUpperInvariant(c); tSmall = true; }
                v.Append(c);
                f.Add(tSmall ? 0.8f : 1);
            }
            Close(aLinks, tOpen, v);
        }

        static int Close(List<Link> aLinks, int aOpen, StringBuilder v)
        {
            if (aOpen < 0) return -1;
            Link l = aLinks[aOpen];
            l.length = v.Length - l.first;
            aLinks[aOpen] = l;
            return -1;
        }

        bool Fits(Rect r) => width <= r.width + 0.01f && height <= r.height + 0.01f;

        // Best fit: the largest size in [aMin, aMax] whose layout fits the rect (aMin when none does).
        internal static TextLayout Fit(Func<float, TextLayout> aMake, float aMin, float aMax, Rect aRect)
        {
            TextLayout t = aMake(aMax);
            if (t.Fits(aRect) || aMin >= aMax) return t;
            float lo = aMin, hi = aMax;
            while (hi - lo > 0.05f)
            {
                float m = (lo + hi) / 2;
                if (aMake(m).Fits(aRect)) lo = m; else hi = m;
            }
            return aMake(Mathf.Max(aMin, Mathf.Floor(lo * 10) / 10));
        }

        // Where a line's box starts: 0 left, 0.5 center, 1 right (x); 0 bottom, 0.5 middle, 1 top (y).
        internal static Vector2 Align(TextAnchor a) => new Vector2((int)a % 3 * 0.5f, 1 - (int)a / 3 * 0.5f);
        internal static Vector2 Align(TextAlignmentOptions a)
        {
            int h = (int)a & 0xFF, vv = (int)a & 0xFF00;
            return new Vector2(h == 2 ? 0.5f : h == 4 ? 1 : 0, vv == 256 ? 1 : vv == 1024 ? 0 : 0.5f);
        }
    }
}

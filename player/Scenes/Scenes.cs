// The build's scene list (index and name to a builder), the objects every scene holds (GlobalValues,
// the loading overlay, the event system) and the assets the scenes share, in their plainest working form.
using System;
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene(0, "splash", SplashScene);
        Engine.RegisterScene(GlobalValues.MainMenuScene, "mainmenu", MainMenuScene);
    }

    static void Add(int aIndex, string aName, Action aBuild) => Engine.RegisterScene(aIndex, aName, aBuild);

    /// <summary>What every scene holds: GlobalValues (the first one lives on), the loading overlay and an event system.</summary>
    static void Common()
    {
        GameObject g = new GameObject("GlobalValues");
        g.AddComponent<GlobalValues>()
            .Set("_bookData", Assets.Book)
            .Set("_cardData", Assets.Cards)
            .Set("_fontDatas", Assets.Fonts)
            .Set("_fonts", new[] { new Font("Sans"), new Font("Serif") { name = "Serif" } })
            .Set("_tmpFonts", new[] { Named(ScriptableObject.CreateInstance<TMP_FontAsset>(), "Sans"), Named(ScriptableObject.CreateInstance<TMP_FontAsset>(), "Serif") })
            .Set("_missingImage", B.Art("missing"))
            ._loadingImage = B.Art("loading");
        Canvas c = B.Canvas("LoadingScreen", 1000);
        GameObject tOverlay = B.Image(c.transform, "Overlay", "loading_bg").gameObject;
        B.Text(tOverlay.transform, "Message", "Cargando...");
        c.gameObject.AddComponent<LoadingScreen>().Set("_overlay", tOverlay);
        B.EventSystem();
    }

    static T Named<T>(T o, string aName) where T : UnityEngine.Object { o.name = aName; return o; }

    /// <summary>Assets shared by the scenes, made once.</summary>
    public static class Assets
    {
        static BookData _book;
        static FontData[] _fonts;
        static CardData _cards;

        public static FontData[] Fonts => _fonts ??= new[] { Font("TextFont", 36), Font("TitleFont", 48) };
        public static BookData Book => _book ??= Make<BookData>(b => b.titleFont = Fonts[1]);
        public static CardData Cards => _cards ??= ScriptableObject.CreateInstance<CardData>();

        static FontData Font(string aName, int aSize) => Make<FontData>(f =>
        {
            f.name = aName; f.fontSize = aSize; f.useSavedConfig = f.useSavedColor = f.useSavedFont = f.useSavedFontSize = f.useNightColor = true;
            f.tmpOverflowMode = TextOverflowModes.Overflow; f.color = Color.black;
        });

        public static T Make<T>(Action<T> aSet) where T : ScriptableObject
        {
            T t = ScriptableObject.CreateInstance<T>();
            aSet(t);
            return t;
        }
    }
}

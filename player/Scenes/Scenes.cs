// The build's scene list (index and name to a builder), the objects every scene holds (GlobalValues,
// the loading overlay, the event system) and the assets the scenes share, in their plainest working form.
using System;
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Game type, scene index and public name of each mini-game (TemplatePrefabs.games).</summary>
    public static readonly (string type, int scene, string name)[] Games =
    {
        ("fill", 7, "Completa la palabra"), ("multiplechoice", 8, "Elige la respuesta"), ("multiplechoice2", 9, "¿Sí o no?"),
        ("draganddrop", 10, "Arrastra y une"), ("dnd1", 11, "Ubica las imágenes"), ("dnd2", 12, "Siembra"),
        ("truefalse", 13, "Verdadero o falso"), ("cat", 14, "Elige la opción"), ("puzzle", 15, "Rompecabezas"),
        ("memory", 16, "Memoria"), ("notifications", 17, "Notificaciones")
    };

    public static void Register()
    {
        Add(0, "splash", SplashScene);
        Add(GlobalValues.MainMenuScene, "mainmenu", MainMenuScene);
        Add(GlobalValues.BookScene, "book", BookScene);
        Add(GlobalValues.GameMapScene, "map", MapScene);
        Add(GlobalValues.DeckScene, "deck", DeckScene);
        Add(GlobalValues.GameTutorialScene, "cardtutorial", CardTutorialScene);
        Add(GlobalValues.CardGameScene, "match", MatchScene);
        foreach (var g in Games) Add(g.scene, g.type, () => GameScene(g.type));
        Add(18, "trivia", TriviaScene);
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
        static BossData _bosses;
        static TemplatePrefabs _templates;

        public static FontData[] Fonts => _fonts ??= new[] { Font("TextFont", 36), Font("TitleFont", 48) };
        public static BookData Book => _book ??= Make<BookData>(b => b.titleFont = Fonts[1]);
        /// <summary>The book's page prefabs (set by the book scene's builder) and the mini-games' scenes.</summary>
        public static TemplatePrefabs Templates => _templates ??= Make<TemplatePrefabs>(t =>
        {
            t.prefabs = new TemplatePrefabs.TemplatePair[0];
            t.games = Array.ConvertAll(Games, g => new TemplatePrefabs.GameName { name = g.type, scene = g.scene, publicName = g.name });
        });

        /// <summary>15 cards with ids 1..15 (strength 1 + (id-1)%5 + (id-1)/5). The pool starts with the five owned from the start,
        /// the default deck 1, 2, 6, 7, 8; 12 is the map's secret card; the others are won by activities or given by bosses.</summary>
        public static CardData Cards => _cards ??= Make<CardData>(c =>
        {
            c.types = new[] { new CardData.CardType { player1 = B.Art("card_blue"), player2 = B.Art("card_red") } };
            c.pointImage1 = B.Art("pip_blue");
            c.pointImage2 = B.Art("pip_red");
            c.pool = Array.ConvertAll(new[] { 1, 2, 6, 7, 8, 3, 4, 5, 9, 10, 11, 12, 13, 14, 15 }, id => new CardData.Card
            {
                id = id, image = B.Art("card_" + id), value = 1 + (id - 1) % 5 + (id - 1) / 5, cardType = c.types[0],
                activityUnlockable = Array.IndexOf(new[] { 1, 2, 6, 7, 8, 12 }, id) < 0
            });
        });

        /// <summary>Three bosses, each with a deck and a gift card: the frog only has 1s, the owl never drops below 5.</summary>
        public static BossData Bosses => _bosses ??= Make<BossData>(b => b.bosses = new[]
        {
            new BossData.Boss { name = "Rana", deck = new[] { 1, 1, 1, 1, 1 }, profile = B.Art("boss_frog"), cardGift = 13 },
            new BossData.Boss { name = "Búho", deck = new[] { 5, 9, 10, 13, 14 }, profile = B.Art("boss_owl"), cardGift = 14 },
            new BossData.Boss { name = "Rey", deck = new[] { 9, 10, 13, 14, 15 }, profile = B.Art("boss_king"), cardGift = 15 }
        });

        public static FontData Font(string aName, int aSize, bool aBold = false, bool aRichText = false) => Make<FontData>(f =>
        {
            f.name = aName; f.fontSize = aSize; f.bold = aBold; f.richText = aRichText; f.color = Color.black;
            f.useSavedConfig = f.useSavedColor = f.useSavedFont = f.useSavedFontSize = f.useNightColor = true;
        });

        public static T Make<T>(Action<T> aSet) where T : ScriptableObject
        {
            T t = ScriptableObject.CreateInstance<T>();
            aSet(t);
            return t;
        }
    }
}

// Scenes 3-6: the card game's boss map, deck editor, tutorial and match, in landscape (1920x1080).
using System.Collections.Generic;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>Pips drawn on each side of a card: the highest card value.</summary>
    const int PIPS = 7;

    /// <summary>
    /// Each scene builder fills these on first use through ??=, and later builds reuse them. The
    /// card prefab is shared by the map, deck and match scenes. The pool slot belongs only to the
    /// deck scene, and the holder only to the match scene.
    /// </summary>
    static GameObject _card, _poolSlot, _holder;

    /// <summary>The card prefab: background, art, four sides of pips, back face, glow; TTCard and Drag on its own canvas.</summary>
    static GameObject CardPrefab() => _card ??= B.Prefab(() =>
    {
        // The card's 160x190 size equals the hand grid cells in MatchScene. Deck slots (150x190)
        // and pool cells (180x230) use other sizes.
        GameObject g = B.Node("Card").Size(160, 190);
        g.Add<Canvas>();
        g.Add<Animator>();
        Transform t = g.transform;
        Image tBack = B.Image(t, "Background", "card_blue");
        Image tArt = B.Image(t, "CardImage", null, false);
        tArt.gameObject.At(0.15f, 0.15f, 0.85f, 0.85f);
        // The top and bottom strips are rows spanning x 0.1 to 0.9 near the card's upper and lower
        // edges. The left and right strips are columns spanning y 0.1 to 0.9. Each strip is split
        // into PIPS pips by Pips.
        GameObject tTop = Pips(t, "TopCounters", 0.1f, 0.88f, 0.9f, 0.98f, true), tBottom = Pips(t, "BottomCounters", 0.1f, 0.02f, 0.9f, 0.12f, true);
        GameObject tLeft = Pips(t, "LeftCounters", 0.02f, 0.1f, 0.12f, 0.9f, false), tRight = Pips(t, "RightCounters", 0.88f, 0.1f, 0.98f, 0.9f, false);
        // The back face and the glow start hidden. Only their references are handed to TTCard, as
        // HiddenSide and GlowEffect.
        Image tHidden = B.Image(t, "HiddenSide", "card_back");
        tHidden.gameObject.Hide();
        GameObject tGlow = B.Image(t, "Glow", "card_glow", false).gameObject.Hide();
        g.Add<Drag>().Log = new List<string>();
        // Each pip strip goes to the field named for its side, so the order of the Set calls does
        // not have to match the order the strips were built in.
        TTCard c = g.Add<TTCard>().Set("_background", tBack).Set("_cardImage", tArt).Set("_topCounters", tTop).Set("_rightCounters", tRight)
            .Set("_bottomCounters", tBottom).Set("_leftCounters", tLeft);
        c.HiddenSide = tHidden;
        c.GlowEffect = tGlow;
        return g;
    });

    /// <summary>
    /// Pips places PIPS images side by side inside the strip. The float cast and the 1f keep the
    /// division from being integer, which would give 0 for every i below 7. For a row, pip 0 spans
    /// x 0 to about 0.143 and pip 6 spans about 0.857 to 1. For a column, the same split runs along
    /// y, and since anchor y grows upward, pip 0 is the lowest.
    /// </summary>
    static GameObject Pips(Transform aCard, string aName, float x0, float y0, float x1, float y1, bool aRow)
    {
        GameObject g = B.Node(aName, aCard).At(x0, y0, x1, y1);
        for (int i = 0; i < PIPS; i++)
        {
            GameObject p = B.Image(g.transform, "Pip", "pip_blue", false).gameObject;
            if (aRow) p.At(i / (float)PIPS, 0, (i + 1f) / PIPS, 1); else p.At(0, i / (float)PIPS, 1, (i + 1f) / PIPS);
        }
        return g;
    }

    /// <summary>A fixed grid for hands, the board, the pool and the deck slots.</summary>
    static GameObject Grid(GameObject g, float w, float h, int aColumns, float aSpacing)
    {
        // The cell size, spacing and fixed column count together fix the layout. For example, the
        // 3-column board of 220-pixel cells with spacing 10 needs 3*220 + 2*10 = 680 pixels, the
        // exact size given to the board.
        GridLayoutGroup l = g.Add<GridLayoutGroup>();
        l.cellSize = new Vector2(w, h);
        l.spacing = new Vector2(aSpacing, aSpacing);
        l.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        l.constraintCount = aColumns;
        l.childAlignment = TextAnchor.MiddleCenter;
        return g;
    }

    static void MapScene()
    {
        Common();
        B.Camera();
        Transform r = B.Canvas("MapCanvas").transform;
        Image tMap = B.Image(r, "Map", "map_0", false);
        // All four map sprites go to the selector handler as mapSprites, while the map image
        // starts with map_0.
        Sprite[] tMaps = { B.Art("map_0"), B.Art("map_1"), B.Art("map_2"), B.Art("map_3") };
        TTBossSelectorHandler h = new GameObject("BossSelector").AddComponent<TTBossSelectorHandler>();

        // One "cannot play" notice for all bosses.
        UIElement tCantPlay = B.Menu(r, "CantPlay");
        tCantPlay.gameObject.At(0.3f, 0.05f, 0.7f, 0.2f);
        B.Image(tCantPlay.transform, "Box", "notice_bg", false);
        TextMeshProUGUI tNotice = B.Text(tCantPlay.transform, "Text", "", 36);

        GameObject[] tIcons = new GameObject[3];
        // The loop bound matches the three-slot tIcons array handed to the handler as bossIcons.
        for (int i = 0; i < 3; i++)
        {
            Button b = B.Button(r, "Boss" + (i + 1), null, null, "boss_frame");
            // After sizing, each button is placed at x = -600, 0 and 600 for i = 0, 1 and 2. Its y
            // is -60 + 120*(i%2), giving -60, 60 and -60, so the middle boss sits higher.
            b.gameObject.Size(260, 320);
            ((RectTransform)b.transform).anchoredPosition = new Vector2(-600 + 600 * i, -60 + 120 * (i % 2));
            Image tPicture = B.Image(b.transform, "ProfilePicture", null, false);
            tPicture.gameObject.At(0.1f, 0.25f, 0.9f, 0.95f);
            GameObject tLabel = B.Image(b.transform, "NameLabel", "name_label", false).gameObject.At(0, 0, 1, 0.2f);
            TextMeshProUGUI tName = B.Text(tLabel.transform, "Name", "", 36);
            GameObject tParticle = B.Image(b.transform, "Particle", "sparkles", false).gameObject;
            // Locked bosses are tinted with the dark grey colour given here.
            TTBossProfile p = b.gameObject.Add<TTBossProfile>().Set("lockedColor", new Color(0.3f, 0.3f, 0.3f, 1)).Set("notificationText", tNotice)
                .Set("nameLabel", tLabel).Set("particle", tParticle);
            p.cantPlay = tCantPlay;
            p.Name = tName;
            p.ProfilePicture = tPicture;
            B.On(b.onClick, p.OnPlayClick);
            tIcons[i] = b.gameObject;
        }

        B.Button(r, "IndexButton", "Índice", h.OnIndexClick).gameObject.At(0.02f, 0.88f, 0.14f, 0.97f);
        Button tDeck = B.Button(r, "DeckButton", "Mazo", h.OnDeckClick);
        tDeck.gameObject.At(0.86f, 0.88f, 0.98f, 0.97f);
        // The badge's vertical anchors run from -0.6 to 0. This hangs it below the deck button,
        // outside the button's rect, with a height of 60% of the button.
        GameObject tBadge = B.Image(tDeck.transform, "NewCard", "badge", false).gameObject.At(0.1f, -0.6f, 0.9f, 0);
        B.Text(tBadge.transform, "Text", "¡Carta nueva!", 28);

        UIElement tSecret = B.Menu(r, "SecretCard");
        B.Image(tSecret.transform, "Shade", "shade");
        B.Text(tSecret.transform, "Title", "<b>¡Completaste la colección!</b>\nGanaste la carta secreta", 44).gameObject.At(0.2f, 0.75f, 0.8f, 0.95f);
        // The card's holder stays active over the element (the card is placed before the element is shown); closing hides both.
        Transform tHolder = B.Node("SecretCardHolder", r).Size(240, 290).transform;
        // The holder is a sibling of the element under the canvas, not its child. Hiding the
        // element alone would therefore leave the holder active, so a second listener switches it
        // off.
        Button tClose = B.Button(tSecret.transform, "Close", "Cerrar");
        tClose.gameObject.At(0.4f, 0.05f, 0.6f, 0.15f);
        B.On(tClose.onClick, tSecret.Hide, false);
        B.On(tClose.onClick, tHolder.gameObject.SetActive, false);

        // The same CardPrefab instance built for the other scenes is handed to the handler as
        // cardPrefab.
        h.BossData = Assets.Bosses;
        h.Set("bossIcons", tIcons).Set("newCardNotification", tBadge).Set("cardData", Assets.Cards).Set("mapImage", tMap).Set("mapSprites", tMaps)
            .Set("secretCardPos", 12).Set("secretCardElement", tSecret).Set("cardPrefab", CardPrefab()).Set("cardHolder", tHolder);
    }

    static void DeckScene()
    {
        Common();
        B.Camera();
        Transform r = B.Canvas("DeckCanvas").transform;
        B.Image(r, "Background", "deck_bg", false);
        GameObject tContent = B.Node("Content", r);
        // With force-expand off, each child's width comes from its LayoutElement. The side menu
        // asks for 400 pixels.
        tContent.Add<HorizontalLayoutGroup>().childForceExpandWidth = false;

        // Side menu: buttons, the deck's five slots.
        GameObject tSide = B.Node("SideMenu", tContent.transform);
        tSide.Add<LayoutElement>().preferredWidth = 400;
        B.Image(tSide.transform, "Panel", "side_bg", false);
        GameObject tPoolArea = B.Node("PoolArea", tContent.transform);
        // The handler has to exist before the buttons below, because their click targets are its
        // methods.
        TTDeckHandler h = tPoolArea.AddComponent<TTDeckHandler>();
        tPoolArea.Add<LayoutElement>();
        B.Button(tSide.transform, "Back", "Volver", h.OnReturnClick).gameObject.At(0.02f, 0.9f, 0.32f, 0.98f);
        B.Button(tSide.transform, "Index", "Índice", h.OnIndexClick).gameObject.At(0.35f, 0.9f, 0.65f, 0.98f);
        B.Button(tSide.transform, "Help", "Ayuda", h.OnHelpClick).gameObject.At(0.68f, 0.9f, 0.98f, 0.98f);
        B.Text(tSide.transform, "Title", "Tu mazo", 48).gameObject.At(0, 0.8f, 1, 0.88f);
        // The deck slots sit in two columns of 150x190 cells with 20-pixel gaps.
        GameObject tSlots = Grid(B.Node("DeckSlots", tSide.transform).At(0, 0.05f, 1, 0.8f), 150, 190, 2, 20);
        // The slot count follows TTData.CARDS_PER_UNIT, and the array length drives the loop. Each
        // slot gets an Animator and a TTDeckSlot.
        TTDeckSlot[] tDeck = new TTDeckSlot[TTData.CARDS_PER_UNIT];
        for (int i = 0; i < tDeck.Length; i++)
        {
            GameObject s = B.Image(tSlots.transform, "DeckSlot" + i, "deck_slot").gameObject;
            s.Add<Animator>();
            tDeck[i] = s.Add<TTDeckSlot>();
        }

        // The pool grid has five columns of 180x230 cells.
        GameObject tPool = Grid(B.Node("Pool", tPoolArea.transform), 180, 230, 5, 20);
        // The pool slot prefab is built once. Its image is drawn at 40% alpha and is also
        // registered as emptyCardImage. It carries the shared card prefab.
        _poolSlot ??= B.Prefab(() =>
        {
            Image i = B.Image(null, "PoolSlot", null);
            i.color = new Color(1, 1, 1, 0.4f);
            i.gameObject.Add<TTPoolSlot>().Set("emptyCardImage", i).CardPrefab = CardPrefab();
            return i.gameObject;
        });

        UIElement tNotice = B.Menu(r, "NewCards");
        tNotice.gameObject.At(0.35f, 0.4f, 0.75f, 0.6f);
        B.Image(tNotice.transform, "Box", "notice_bg");
        B.Text(tNotice.transform, "Text", "¡Tienes cartas nuevas!", 40).gameObject.At(0, 0.4f, 1, 1);
        // The Ok button's click calls the handler's HideNotification.
        B.Button(tNotice.transform, "Ok", "Entendido", h.HideNotification).gameObject.At(0.3f, 0.05f, 0.7f, 0.35f);

        h.DeckSlots = tDeck;
        h.PoolSlotPrefab = _poolSlot;
        h.Pool = (RectTransform)tPool.transform;
        h.CardsData = Assets.Cards;
        h.WidthReference = (RectTransform)tContent.transform;
        h.SideMenu = (RectTransform)tSide.transform;
        h.Set("newCardNotification", tNotice);

        // The deck's tutorial, shown the first time.
        GameObject tTutorial = B.Image(r, "DeckTutorial", "shade").gameObject.Hide();
        B.Text(tTutorial.transform, "Text", "Toca una carta de tu colección y luego un espacio de tu mazo para ponerla ahí.", 44).gameObject.At(0.2f, 0.5f, 0.8f, 0.8f);
        B.On(B.Button(tTutorial.transform, "Ok", "Entendido").onClick, tTutorial.SetActive, false);
        // This finds the Ok button by name, because the call that created it kept only its
        // onClick.
        tTutorial.transform.Find("Ok").gameObject.At(0.4f, 0.3f, 0.6f, 0.4f);
        new GameObject("DeckTutorialSequence").AddComponent<TTTutorialSequence>().Set("_deckSequence", true).Set("_tutorial", tTutorial);
    }

    /// <summary>The steps of the card game's tutorial: taps and a swipe to the left.</summary>
    static GameObject TutorialPanel(Transform aParent, bool aDeck)
    {
        // The panel starts hidden. Callers decide whether to show it at once (CardTutorialScene)
        // or pass it on hidden (MatchScene).
        GameObject g = B.Image(aParent, "Tutorial", "tutorial_bg").gameObject.Hide();
        TextMeshProUGUI t1 = B.Text(g.transform, "Text1", "", 48), t2 = B.Text(g.transform, "Text2", "", 40), tHint = B.Text(g.transform, "Instructions", "", 36);
        t1.gameObject.At(0.1f, 0.6f, 0.9f, 0.85f);
        t2.gameObject.At(0.1f, 0.35f, 0.9f, 0.6f);
        tHint.gameObject.At(0.1f, 0.1f, 0.9f, 0.25f);
        // Every step built through this helper is marked landscape, matching these scenes.
        StartTutorial.TutorialStep Step(string a, string b, string c, StartTutorial.Trigger d) =>
            new StartTutorial.TutorialStep { text1 = a, text2 = b, instructions = c, trigger = d, orientation = ScreenOrientation.Landscape };
        // The Animator is added inline and passed with the "start" and "next" trigger names. There
        // are three steps. The first and third advance on PressAnywhere, and the second waits for
        // SlideRightToLeft.
        g.Add<StartTutorial>().Set("_text1", t1).Set("_text2", t2).Set("_instructionsText", tHint).Set("_animator", g.Add<Animator>())
            .Set("_startTrigger", "start").Set("_advanceTrigger", "next").Set("_globalMinTime", 0.5f).Set("_minSwipeLength", 0.04f).Set("isDeck", aDeck)
            .Set("_steps", new[]
            {
                Step("¡Bienvenido al juego de cartas!", "Vence a cada jefe con tu mazo de cinco cartas.", "Toca para continuar", StartTutorial.Trigger.PressAnywhere),
                Step("Arrastra una carta de tu mano a un espacio libre del tablero.", "Los puntos de cada lado son la fuerza de la carta.", "Desliza hacia la izquierda", StartTutorial.Trigger.SlideRightToLeft),
                Step("Si tu carta es más fuerte que una carta vecina del rival, la capturas.", "Gana quien tenga más cartas cuando el tablero esté lleno.", "Toca para jugar", StartTutorial.Trigger.PressAnywhere)
            });
        return g;
    }

    static void CardTutorialScene()
    {
        Common();
        B.Camera();
        Transform r = B.Canvas("TutorialCanvas").transform;
        B.Image(r, "Background", "tutorial_scene_bg", false);
        // TTTutorial is created first so the Back button can target its OnBackClick.
        TTTutorial t = new GameObject("TTTutorial").AddComponent<TTTutorial>();
        // Here the panel is built with aDeck true and shown at once. MatchScene instead builds it
        // with aDeck false and leaves it hidden.
        TutorialPanel(r, true).SetActive(true);
        B.Button(r, "Back", "Volver", t.OnBackClick).gameObject.At(0.02f, 0.88f, 0.14f, 0.97f);
    }

    static void MatchScene()
    {
        Common();
        B.Camera();
        Transform r = B.Canvas("MatchCanvas").transform;
        B.Image(r, "Background", "match_bg", false);
        GameObject tGameObj = new GameObject("TTGame");
        // DragAndDrop and TTGame share one object.
        tGameObj.Add<Edu.DragAndDrop>();
        TTGame g = tGameObj.Add<TTGame>();

        // This is a 680x680 board holding a 3x3 grid of 220-pixel cells with 10-pixel gaps, an
        // exact fit.
        GameObject tBoard = Grid(B.Node("Board", r).Size(680, 680), 220, 220, 3, 10);
        // The nine slots are added to boardSlots in creation order. With the grid's default
        // upper-left start and horizontal axis, Slot0 to Slot8 fill row by row from left to right.
        for (int i = 0; i < 9; i++)
        {
            GameObject s = B.Image(tBoard.transform, "Slot" + i, "board_slot", false).gameObject;
            s.Add<Drop>();
            g.boardSlots.Add(s.Add<BoardSlot>());
        }
        // The holder prefab is built once and carries a Drop so cards can be dropped on it.
        _holder ??= B.Prefab(() => { GameObject h = B.Image(null, "Holder", "holder", false).gameObject; h.Add<Drop>(); return h; });

        // The two sides: hand, name and turn label.
        TTPlayer Side(string aName, string aShown, float x0, float x1, float aInfo)
        {
            // Each side gets a single-column hand grid in its x0 to x1 strip. Its name and turn
            // texts sit in a column 0.16 wide starting at aInfo, with the turn text just below the
            // name.
            TTPlayer p = new GameObject(aName).AddComponent<TTPlayer>();
            p.CardPanel = Grid(B.Node(aName + "Hand", r).At(x0, 0.04f, x1, 0.96f), 160, 190, 1, 10);
            p.PlayerNameText = B.Text(r, aName + "Name", "", 40);
            p.PlayerNameText.gameObject.At(aInfo, 0.88f, aInfo + 0.16f, 0.95f);
            p.TurnText = B.Text(r, aName + "Turn", " ", 40);
            p.TurnText.gameObject.At(aInfo, 0.8f, aInfo + 0.16f, 0.87f);
            p.PlayerName = aShown;
            return p;
        }
        // The player's hand sits on the left edge with its info at 0.135 to 0.295. The rival's
        // hand sits on the right edge with its info at 0.705 to 0.865.
        g.Deck1 = Side("Player", "Tú", 0.02f, 0.125f, 0.135f);
        g.Deck2 = Side("Rival", "Jefe", 0.875f, 0.98f, 0.705f);
        g.BossAvatar = B.Image(r, "BossAvatar", null, false);
        g.BossAvatar.gameObject.At(0.73f, 0.45f, 0.84f, 0.75f);
        g.BossName = B.Text(r, "BossName", "", 40);
        g.BossName.gameObject.At(0.705f, 0.38f, 0.865f, 0.45f);
        g.Scores = new TextMeshProUGUI[2];
        for (int i = 0; i < 2; i++)
        {
            // The score boxes start at 0.135 + 0.57*i. For i = 0 this gives x 0.135 to 0.295, and
            // for i = 1 it gives 0.705 to 0.865, lining each score up under its side's name
            // column.
            GameObject s = B.Image(r, "Score" + (i + 1), "score_bg", false).gameObject.At(0.135f + 0.57f * i, 0.6f, 0.295f + 0.57f * i, 0.7f);
            g.Scores[i] = B.Text(s.transform, "Text", "0", 48);
        }
        g.YourTurn = B.Menu(r, "YourTurn");
        g.YourTurn.gameObject.At(0.4f, 0.86f, 0.6f, 0.97f);
        B.Text(g.YourTurn.transform, "Text", "¡Es tu turno!", 44);
        // The Exit button calls the game's Exit directly.
        B.Button(r, "Exit", "Salir", g.Exit).gameObject.At(0.135f, 0.04f, 0.255f, 0.12f);

        // The end screen: its parts are DoozyUI elements shown by name.
        GameObject tEnd = B.Node("EndGame", r);
        TTEndGame e = tEnd.AddComponent<TTEndGame>();
        // The shade menu is named "TTEndGame". Its card holder is 240x290, the same size as the
        // map's secret card holder, and is raised 40 pixels.
        Transform tShade = B.Menu(tEnd.transform, "TTEndGame").transform;
        B.Image(tShade, "Shade", "shade");
        e.CardHolder = (RectTransform)B.Node("CardHolder", tShade).Size(240, 290).transform;
        e.CardHolder.anchoredPosition = new Vector2(0, 40);
        // Each call creates a new Material from the "UI/IslandCrossFade" shader, so the victory
        // and final islands never share material settings.
        Image Island(Transform t, string aName)
        {
            Image i = B.Image(t, aName, "island", false);
            i.gameObject.At(0.3f, 0.55f, 0.7f, 0.95f);
            i.material = new Material(Shader.Find("UI/IslandCrossFade"));
            return i;
        }
        // The victory, final, defeat and button groups are separate menus under EndGame, each with
        // its own name.
        Transform tWin = B.Menu(tEnd.transform, "EndGameVictory").transform;
        e.IslandTop = Island(tWin, "Island");
        e.WinSign = B.Image(tWin, "WinSign", "win_sign", false).gameObject.At(0.35f, 0.8f, 0.65f, 0.95f);
        e.WinText = B.Text(tWin, "WinText", "<b>¡Ganaste!</b>\n¡Obtuviste una carta nueva!", 44);
        e.WinText.gameObject.At(0.2f, 0.2f, 0.8f, 0.35f);
        Transform tFinal = B.Menu(tEnd.transform, "EndGameFinal").transform;
        e.IslandFinal = Island(tFinal, "IslandFinal");
        e.FinalSign = B.Image(tFinal, "FinalSign", "final_sign", false).gameObject.At(0.35f, 0.8f, 0.65f, 0.95f);
        e.FinalText = B.Text(tFinal, "FinalText", "<b>¡Venciste a todos los jefes!</b>\n¡Obtuviste la última carta!", 44);
        e.FinalText.gameObject.At(0.2f, 0.2f, 0.8f, 0.35f);
        Transform tLose = B.Menu(tEnd.transform, "EndGameDefeat").transform;
        e.LoseSign = B.Image(tLose, "LoseSign", "lose_sign", false).gameObject.At(0.35f, 0.6f, 0.65f, 0.8f);
        B.Text(e.LoseSign.transform, "Text", "¡Perdiste! Inténtalo de nuevo", 44);
        Transform tButtons = B.Menu(tEnd.transform, "EndGameButtons").transform;
        // Only the Retry button is kept on TTEndGame. The Map and Deck buttons are just wired to
        // GoBack and GoToDeck.
        e.RetryButton = B.Button(tButtons, "Retry", "Reintentar", e.PlayAgain).gameObject.At(0.2f, 0.04f, 0.38f, 0.14f);
        B.Button(tButtons, "Map", "Mapa", e.GoBack).gameObject.At(0.41f, 0.04f, 0.59f, 0.14f);
        B.Button(tButtons, "Deck", "Mazo", e.GoToDeck).gameObject.At(0.62f, 0.04f, 0.8f, 0.14f);
        e.Game = g;
        // Four island sprites are handed over as IslandVersions.
        e.IslandVersions = new[] { B.Art("island_0"), B.Art("island_1"), B.Art("island_2"), B.Art("island_3") };

        // The game gets the same card and boss data as the map and deck scenes, plus the shared
        // card and holder prefabs.
        g.CardData = Assets.Cards;
        g.BossData = Assets.Bosses;
        g.CardPrefab = CardPrefab();
        g.DeckHolderPrefab = _holder;
        g.Board = tBoard;
        g.EndGame = e;
        // The confirm panel is built on the match canvas and handed to the game as _confirmMenu.
        g.Set("_confirmMenu", ConfirmPanel(r));
        // The sequence gets the tutorial panel built with aDeck false and still hidden.
        // _deckSequence is not set here.
        new GameObject("TutorialSequence").AddComponent<TTTutorialSequence>().Set("_tutorial", TutorialPanel(r, false));
    }
}

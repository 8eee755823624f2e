using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The card game, reached from the main menu's card-game button: boss map, deck editor, matches, tutorials.</summary>
public class CardTests
{
    const string MY_TURN = "PlayerTurn: \"Tu Turno\"";

    static int Count(string aScreen, string aPart) => Regex.Matches(aScreen, Regex.Escape(aPart)).Count;

    /// <summary>Signs in and opens the card game from the index (this sets the course grade the match plays at); who starts
    /// a match and the bot's moves are drawn from a fixed seed.</summary>
    static PlayerRun ToMap()
    {
        PlayerRun p = new PlayerRun(null, "--seed", "1");
        p.SignIn();
        p.Do("swipe up");
        p.Do("click Juego de cartas");
        p.Expect("wait 2", "== map ==");
        return p;
    }

    static void SkipTutorial(PlayerRun p)
    {
        p.Do("click Toca para continuar");
        p.Do("wait 1");
        p.Do("swipe left");
        p.Do("wait 1");
        p.Do("click Toca para jugar");
    }

    /// <summary>Plays to the end screen: on each turn the human puts hand cards 4, 3, 2, 1, 0 on the first free slot (a taken one
    /// sends the card back to the hand). Returns how many of its moves flipped bot cards.</summary>
    static int Play(PlayerRun p)
    {
        int tPlaced = 0, tCaptures = 0;
        for (int t = 0; t < 100 && tPlaced + 5 - Count(p.Screen, "[img card_back]") < 9; t++)
        {
            if (!p.Screen.Contains(MY_TURN)) { p.Do("wait 0.5"); continue; }
            int tRed = Count(p.Screen, "[img card_red]");
            for (int s = 0; s < 9 && p.Screen.Contains(MY_TURN); s++) p.Do("drag 139," + (140 + 200 * tPlaced) + " Slot" + s);
            Assert.DoesNotContain(MY_TURN, p.Screen);
            tPlaced++;
            if (Count(p.Do("wait 0.5"), "[img card_red]") < tRed) tCaptures++;
        }
        for (int t = 0; t < 10 && !p.Screen.Contains("\"Mapa\""); t++) p.Do("wait 1");
        Assert.DoesNotContain("!!", p.Screen);
        return tCaptures;
    }

    [Fact]
    public void J29_MapOpensTheFirstBossRefusesLockedOnesAndLeadsToTheDeckAndTheIndex()
    {
        using PlayerRun p = ToMap();
        string s = p.Screen;
        // Only the first boss is open: its name and its sparkles; the others show neither.
        Assert.Contains("Name: \"Rana\"", s);
        Assert.Equal(1, Count(s, "Particle:"));
        Assert.DoesNotContain("Búho", s);
        Assert.Contains("[img map_0]", s);
        Assert.DoesNotContain("¡Carta nueva!", s);

        p.Expect("click Boss2", "¡Debes ganarle al jefe anterior!");
        Assert.DoesNotContain("¡Debes", p.Do("wait 3.5"));
        p.Expect("click Boss3", "¡Debes ganarle al jefe anterior!");
        p.Do("wait 3.5");

        p.Do("click Mazo");
        p.Expect("wait 1", "Tu mazo");
        p.Do("click Entendido");
        p.Do("click Volver");
        p.Expect("wait 1", "== map ==");

        p.Do("click Rana");
        s = p.Do("wait 2");
        Assert.Contains("== match ==", s);
        Assert.Contains("BossName: \"Rana\"", s);
        Assert.Contains("[img boss_frog]", s);
        SkipTutorial(p);
        p.Do("click Salir");
        p.Do("click Sí");
        p.Expect("wait 1", "== map ==");

        p.Do("click Índice");
        p.Expect("wait 2", "== mainmenu ==");
        Assert.Contains("Juego de cartas", p.Screen);
    }

    [Fact]
    public void J30_DeckEditorPutsAnOwnedCardIntoTheDeckAndSavesIt()
    {
        using PlayerRun p = ToMap();
        p.Do("click Rana");
        p.Do("wait 2");
        SkipTutorial(p);
        Play(p);
        p.Do("click Mazo");
        string s = p.Do("wait 1");
        Assert.Contains("== deck ==", s);
        p.Do("click DeckTutorial/Ok");
        Assert.Contains("¡Tienes cartas nuevas!", p.Screen);
        Assert.DoesNotContain("¡Tienes cartas", p.Do("click NewCards/Ok"));

        // Pool: 5 columns of 200 px from x 760, rows of 250 px from y 790. Index 5 is card 3, still locked; index 12 is card 13, the frog's gift.
        p.Do("click 760,540");
        Assert.DoesNotContain("Glow:", p.Screen);
        Assert.Contains("DeckSlot0: [img deck_slot]\n  Background: [img card_blue]\n  CardImage: [img card_1]", p.Do("click DeckSlot0"));
        Assert.Contains("Glow: [img card_glow]", p.Do("click 1160,290"));
        s = p.Do("click DeckSlot0");
        Assert.Contains("DeckSlot0: [img deck_slot]\n  Background: [img card_blue]\n  CardImage: [img card_13]", s);
        Assert.DoesNotContain("Glow:", s);
        // Card 1 went back to its pool slot.
        Assert.Contains("PoolSlot(Clone): [img card_1]\n  Background: [img card_blue]", s);

        p.Do("click Volver");
        p.Do("wait 1");
        Assert.DoesNotContain("¡Carta nueva!", p.Screen);
        p.Do("click Mazo");
        s = p.Do("wait 1");
        Assert.Contains("DeckSlot0: [img deck_slot]\n  Background: [img card_blue]\n  CardImage: [img card_13]", s);
        Assert.DoesNotContain("¡Tienes cartas", s);
        Assert.DoesNotContain("DeckTutorial", s);
    }

    [Fact]
    public void J31_MatchIsWonByCapturesUnlocksTheNextBossAndIsLostToAStrongerOne()
    {
        using PlayerRun p = ToMap();
        p.Do("click Rana");
        p.Do("wait 2");
        SkipTutorial(p);
        // The frog only has 1s: the human's stronger cards capture them, it captures nothing.
        Assert.True(Play(p) > 0);
        string s = p.Screen;
        Assert.Contains("¡Ganaste!", s);
        Assert.Contains("CardImage: [img card_13]", s);
        Assert.DoesNotContain("Reintentar", s);

        p.Do("click Mapa");
        s = p.Do("wait 1");
        Assert.Contains("Name: \"Búho\"", s);
        Assert.Contains("[img map_1]", s);
        Assert.Contains("¡Carta nueva!", s);
        Assert.DoesNotContain("colección", s);

        // The owl's cards are 5 and 6, the human's at most 4: every match against it is lost.
        p.Do("click Búho");
        p.Do("wait 2");
        Assert.Equal(0, Play(p));
        s = p.Screen;
        Assert.Contains("¡Perdiste!", s);
        Assert.Contains("Reintentar", s);

        s = p.Do("click Reintentar");
        Assert.DoesNotContain("¡Perdiste!", s);
        Assert.Equal(5, Count(s, "[img card_back]"));
        Assert.Equal(5, Count(s, "[img card_blue]"));
        Play(p);
        Assert.Contains("¡Perdiste!", p.Screen);
        p.Do("click Mazo");
        p.Expect("wait 1", "== deck ==");
    }

    /// <summary>A student whose only course is grade 1: the one-unit index finishes loading, and a match (grade-1 mode, the bot
    /// aiming at slot 1) is decided by the board, with every card on an empty slot.</summary>
    [Fact]
    public void GradeOneStudentsIndexLoadsAndTheirMatchIsWonByTheBoard()
    {
        using PlayerRun p = new PlayerRun(null, "--seed", "1");
        string s = p.SignIn("alumno1");
        Assert.Contains("Cover: [img ccnn_course_1]", s);
        Assert.DoesNotContain("Descargando contenidos", s);
        p.Do("click Juego de cartas");
        p.Expect("wait 2", "== map ==");
        p.Do("click Rana");
        p.Do("wait 2");
        SkipTutorial(p);
        Assert.True(Play(p) > 0);
        s = p.Screen;
        Assert.Contains("¡Ganaste!", s);
        Assert.Contains("CardImage: [img card_13]", s);
        p.Do("click Mapa");
        Assert.Contains("Name: \"Búho\"", p.Do("wait 1"));
    }

    [Fact]
    public void J32_TutorialsAdvanceByTapAndLeftSwipeAndShowOnce()
    {
        using PlayerRun p = ToMap();
        p.Do("click Mazo");
        p.Expect("wait 1", "Toca una carta de tu colección");
        p.Do("click Entendido");
        p.Do("click Volver");
        p.Do("wait 1");
        p.Do("click Mazo");
        Assert.DoesNotContain("DeckTutorial", p.Do("wait 1"));
        p.Do("click Volver");
        p.Do("wait 1");

        p.Do("click Rana");
        string s = p.Do("wait 2");
        Assert.Contains("¡Bienvenido al juego de cartas!", s);
        // The match waits: no turn, no bot move.
        s = p.Do("wait 4");
        Assert.DoesNotContain("Tu Turno", s);
        Assert.Equal(5, Count(s, "[img card_back]"));
        p.Expect("click Toca para continuar", "Desliza hacia la izquierda");
        p.Do("wait 1");
        // A tap, a short swipe (under a fifth of the screen's width) and a swipe to the right leave the swipe step.
        p.Expect("click Desliza hacia la izquierda", "Desliza hacia la izquierda");
        p.Expect("drag 960,540 700,540", "Desliza hacia la izquierda");
        p.Expect("swipe right", "Desliza hacia la izquierda");
        p.Expect("swipe left", "Toca para jugar");
        // Each step waits half a second before it takes a tap.
        Assert.Contains("Instructions: \"Toca para jugar\"", p.Do("click Toca para jugar"));
        p.Do("wait 1");
        Assert.DoesNotContain("Instructions:", p.Do("click Toca para jugar"));
        for (int t = 0; t < 10 && !p.Screen.Contains(MY_TURN); t++) p.Do("wait 1");
        Assert.Contains(MY_TURN, p.Screen);

        // Seen: the next match starts at once; the help scene still shows the steps.
        p.Do("click Salir");
        p.Do("click Sí");
        p.Do("wait 1");
        p.Do("click Rana");
        s = p.Do("wait 2");
        Assert.DoesNotContain("¡Bienvenido", s);
        p.Do("click Salir");
        p.Do("click Sí");
        p.Do("wait 1");
        p.Do("click Mazo");
        p.Do("wait 1");
        p.Do("click Ayuda");
        p.Expect("wait 1", "¡Bienvenido al juego de cartas!");
        Assert.Contains("== cardtutorial ==", p.Screen);
        p.Do("click Volver");
        p.Expect("wait 1", "== deck ==");
    }
}

[Collection("in-process")]
public class CardCollectionTests
{
    /// <summary>No job gets every activity card: the save is written here by the app's own CGameSave, then the map runs on it.</summary>
    [Fact]
    public void TheSecretCardIsGivenOnceWhenEveryActivityCardIsOwned()
    {
        InProcess.Up();
        foreach (CardData.Card c in Scenes.Assets.Cards.pool) CGameSave.Inst.ttData.UnlockedCardIndex[c.id] = c.activityUnlockable;
        CGameSave.Save();
        SaveData.Inst.newCardNotificationSeen = false;
        SaveData.Save();
        string tDir = Path.Combine(Path.GetTempPath(), "edu-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(tDir, "data"));
        foreach (string f in new[] { "game", "save" }) File.Copy(CSaveLoad.GetFileName(f), Path.Combine(tDir, "data", f + ".edu"));
        CGameSave.Inst.ttData = new TTData();
        CGameSave.Save();
        SaveData.Inst.newCardNotificationSeen = true;
        SaveData.Save();

        using PlayerRun p = new PlayerRun(tDir, "--scene", "map");
        string s = p.Do("wait 1");
        Assert.Contains("¡Completaste la colección!", s);
        Assert.Contains("CardImage: [img card_12]", s);
        Assert.DoesNotContain("colección", p.Do("click Cerrar"));
        p.Do("scene map");
        Assert.DoesNotContain("colección", p.Do("wait 1"));
        // The secret card is owned: face up in the deck's pool.
        p.Do("click Mazo");
        Assert.Contains("PoolSlot(Clone): [img card_12]\n  Background: [img card_blue]", p.Do("wait 1"));
    }
}

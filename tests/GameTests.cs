using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    static void Type(PlayerRun p, IEnumerable<char> aLetters) { foreach (char c in aLetters) p.Do("click " + c); }

    [Fact]
    public void J26_PauseRestartNextAndBackKeepTheBestStarsAndPostTheScore()
    {
        using ServerStub tServer = ServerStub.Start();
        using PlayerRun p = PlayerRun.GameFromTheGamesPage("Completa la palabra", false, "--server", tServer.BaseUrl);
        p.TapTheGameHelpAway("click Pausa");
        foreach (string w in new[] { "SEMILLA", "HOJA", "FLOR" }) { Type(p, w); p.Do("wait 2.5"); }
        p.AssertTheGameEndedWithStars(3);
        // The first finish wins a card.
        Assert.Matches("CardUnlocked: \\[img panel_bg\\]\\n\\s+Text: \"¡Ganaste una carta nueva!\"\\n\\s+Background: \\[img card_blue\\]\\n\\s+Image: \\[img card_\\d+\\]", p.Screen);
        // Played again with a miss: two stars, no card; the saved best stays three.
        p.Do("click Reiniciar");
        p.TapTheGameHelpAway("wait 1");
        foreach (string w in new[] { "ESMILLA", "HOJA", "FLOR", "SEMILLA" }) { Type(p, w); p.Do("wait 2.5"); }
        p.AssertTheGameEndedWithStars(2);
        Assert.Contains("Ya ganaste la carta de esta actividad", p.Screen);
        Assert.DoesNotContain("¡Ganaste una carta nueva!", p.Screen);
        // Next: the unit's next game, on the server's data.
        p.Do("click Siguiente");
        p.TapTheGameHelpAway("wait 3");
        Assert.Contains("== multiplechoice ==", p.Screen);
        Assert.StartsWith("¿", p.ShownText("Question"));
        // Back to the book, after confirming.
        p.Expect("click Salir", "¿Quieres salir del juego y volver al libro?");
        p.Do("click Sí");
        Assert.Matches("Name: \"Completa la palabra\"\\n(\\s+Star\\d: \\[img star\\]\\n){3}", p.Do("wait 3"));
        Assert.Contains(PlayerRun.ServerGetWithToken(tServer, "alumno", "api/game_stats/1/"), x => (int)x["unit"] == 10 && (int)x["game"] == 500 && (int)x["stars"] == 3 && (int)x["score"] == 30);
    }

    [Fact]
    public void J16_FillWithAClueAWrongWordThenRightOnes()
    {
        using PlayerRun p = PlayerRun.Game("fill");
        Assert.Equal("Ser vivo que hace la fotosíntesis.", p.ShownText("Clue"));
        p.Do("click Pista");
        Assert.Contains("Counter: \"0\"", p.Screen);
        Assert.Contains("ClueButton: [img button] [button off]", p.Screen);
        // The clue filled two of PLANTA's six slots; the others, typed backwards, make a wrong word.
        string[] tSlots = Regex.Matches(p.Screen, "Letter\\(Clone\\): \\[img letter_slot\\] \\[button\\]\\n(?:\\s+Text: \"(.)\"\\n)?")
            .Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(6, tSlots.Length);
        Assert.Equal(2, tSlots.Count(s => s != ""));
        Type(p, Enumerable.Range(0, 6).Where(i => tSlots[i] == "").Select(i => "PLANTA"[i]).Reverse());
        p.Do("wait 2.5");
        Assert.Equal("Estrella que nos da luz y calor.", p.ShownText("Clue"));
        Type(p, "SOL");
        p.Do("wait 2.5");
        // PLANTA comes back after the miss: right now, but only a retry (10 + 5 of 20: two stars).
        Assert.Equal("Ser vivo que hace la fotosíntesis.", p.ShownText("Clue"));
        Type(p, "PLANTA");
        p.Do("wait 2.5");
        p.AssertTheGameEndedWithStars(2);
    }

    [Fact]
    public void J17_MultipleChoicePicksTheLitOptionWrongThenRight()
    {
        using PlayerRun p = PlayerRun.Game("multiplechoice");
        Dictionary<string, string> tRight = new Dictionary<string, string>
        {
            ["¿Cuántas patas tiene una araña?"] = "Ocho", ["¿Qué planeta está más cerca del Sol?"] = "Mercurio"
        };
        // The first question is answered wrong, so it comes back after the second: 0 + 10 + 5 of 20.
        int n = 0;
        for (int i = 0; i < 300 && n < 3; i++)
        {
            p.Do("wait 0.1");
            string tLit = Regex.Match(p.Screen, "Option\\d: \\[img option_lit\\]\\n\\s+Text: \"([^\"]*)\"").Groups[1].Value;
            if (tLit != "" && (tLit == tRight[p.ShownText("Question")]) == (n > 0))
            {
                p.Do("click ¡Esta!");
                n++;
                p.Do("wait 0.5");
            }
        }
        p.AssertTheGameEndedWithStars(2);
    }

    [Fact]
    public void J18_MultipleChoice2JudgesEachOptionAndAMissComesBackAsARetry()
    {
        using PlayerRun p = PlayerRun.Game("multiplechoice2");
        Assert.Equal("¿Cuáles son animales?", p.ShownText("Question"));
        string[] tOptions = Enumerable.Range(0, 3).Select(i => Regex.Match(p.Screen, "Option " + i + ": \\[img card\\]\\n\\s+Text: \"([^\"]*)\"").Groups[1].Value).ToArray();
        Assert.Equal(new[] { "Gato", "Mesa", "Perro" }, tOptions.OrderBy(o => o));
        bool Yes(int i) => tOptions[i] != "Mesa";
        // Option 0 judged wrong comes round again after 1 and 2: 10 + 10 + 5 of 30.
        p.Do("click " + (Yes(0) ? "No" : "Sí"));
        foreach (int i in new[] { 1, 2, 0 }) p.Do("click " + (Yes(i) ? "Sí" : "No"));
        p.Do("wait 1");
        p.AssertTheGameEndedWithStars(2);
    }

    [Fact]
    public void J19_DragAndDropOnTheServersGameInRoundsOfTwo()
    {
        using PlayerRun p = PlayerRun.GameFromTheGamesPage("Arrastra y une");
        Dictionary<string, string> tNames = new Dictionary<string, string> { ["g_seed"] = "Semilla", ["g_leaf"] = "Hoja", ["g_flower"] = "Flor", ["g_volcano"] = "Volcán" };
        // Round 1 right (20), round 2 swapped (two wrongs), its replay right (two retries): 30 of 40.
        foreach (bool tRight in new[] { true, false, true })
        {
            string[] tPictures = Regex.Matches(p.Screen, "Picture: \\[img (\\w+)\\]").Select(m => m.Groups[1].Value).ToArray();
            string[] tDrops = Regex.Matches(p.Screen, "Drop\\d: \\[img drop\\]\\n\\s+Text: \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(2, tPictures.Length);
            for (int i = 0; i < 2; i++)
            {
                int tDrop = Array.IndexOf(tDrops, tNames[tPictures[i]]);
                p.Do("drag Option" + (i + 1) + "/Picture Drop" + (1 + (tRight ? tDrop : 1 - tDrop)));
            }
            p.Do("wait 2.5");
        }
        p.AssertTheGameEndedWithStars(2);
    }

    [Fact]
    public void J19_DragAndDropOfThreeItemsReplaysAMissedRoundBeforeTheLeftOverOne()
    {
        // The server's game with three items: a round of two, and one left over.
        string tContent = PlayerRun.CopyOfTheServersContent();
        JArray tGames = JArray.Parse(File.ReadAllText(Path.Combine(tContent, "games.json")));
        ((JArray)tGames.First(g => (int)g["id"] == 503)["items"]).RemoveAt(3);
        File.WriteAllText(Path.Combine(tContent, "games.json"), tGames.ToString());
        using ServerStub tServer = ServerStub.Start(tContent);
        using PlayerRun p = PlayerRun.GameFromTheGamesPage("Arrastra y une", false, "--server", tServer.BaseUrl);
        // The first round swapped comes back whole, before the item left over.
        string[] Pictures() => Regex.Matches(p.Screen, "Picture: \\[img (\\w+)\\]").Select(m => m.Groups[1].Value).ToArray();
        Dictionary<string, string> tNames = new Dictionary<string, string> { ["g_seed"] = "Semilla", ["g_leaf"] = "Hoja", ["g_flower"] = "Flor" };
        string[] tFirst = Pictures();
        string[] tDrops = Regex.Matches(p.Screen, "Drop\\d: \\[img drop\\]\\n\\s+Text: \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();
        for (int i = 0; i < 2; i++) p.Do("drag Option" + (i + 1) + "/Picture Drop" + (2 - Array.IndexOf(tDrops, tNames[tFirst[i]])));
        p.Do("wait 2.5");
        Assert.Equal(tFirst.OrderBy(x => x), Pictures().OrderBy(x => x));
    }

    [Fact]
    public void J20_Dnd1ChecksEachPictureInItsSlot()
    {
        using PlayerRun p = PlayerRun.Game("dnd1");
        Assert.Contains("Background: [img g_dnd1_bg]", p.Screen);
        // The flower dragged right of the root in their row goes there.
        p.Do("drag \"Item(Clone) - g_flower/Picture\" 1000,403");
        Assert.Matches("Pictures: \\[img tray\\]\\n\\s+Picture: \\[img g_root\\]\\n\\s+Picture: \\[img g_flower\\]", p.Screen);
        // The flower goes to its slot (the first); the root stays out: one right, one wrong.
        p.Do("drag \"Item(Clone) - g_flower/Picture\" Slot(Clone)");
        Assert.Matches("Slot\\(Clone\\): \\[img g_slot\\]\\n\\s+Picture: \\[img g_flower\\]", p.Screen);
        p.Do("click Comprobar");
        Assert.DoesNotContain("Victory", p.Screen);
        // Then the root to its slot (x 200, y 260 of the 400x300 picture): a retry. 10 + 5 of 20.
        p.Do("drag \"Item(Clone) - g_root/Picture\" 540,804");
        p.Do("click Comprobar");
        p.Do("wait 1");
        p.AssertTheGameEndedWithStars(2);
    }

    [Fact]
    public void J21_Dnd2FillsSlotsWithCopiesAndKeepsTheDecoyEmpty()
    {
        using PlayerRun p = PlayerRun.Game("dnd2");
        // The HUD's pause shows the help again (the game left its start state).
        p.TapTheGameHelpAway("click Pausa");
        Assert.Contains("Spawner(Clone): [img g_sack]\n    Picture: [img g_seed]", p.Screen);
        // A seed in the first furrow, one on the stone (the decoy), none in the second furrow: 1 right, 2 wrong.
        p.Do("drag Spawner(Clone)/Item(Clone) Slot(Clone)");
        // The stone is hit at its top (y 195 of the 400x300 picture), where it lies only if the picture keeps its own shape.
        p.Do("drag Spawner(Clone)/Item(Clone) 685.8,962");
        p.Do("click Comprobar");
        Assert.DoesNotContain("Victory", p.Screen);
        // The stone's seed moved to the second furrow: both retries. 10 + 5 + 5 of 30.
        p.Do("drag 685.8,962 831.6,1192.86");
        Assert.Equal(2, Regex.Matches(p.Screen, "Slot\\(Clone\\): \\[img g_slot\\]\\n\\s+Picture: \\[img g_seed\\]").Count);
        // The first furrow, judged right before, emptied: it is judged again and wrong; a new seed puts it right.
        p.Do("drag Slot(Clone)/Item(Clone) 540,300");
        p.Do("click Comprobar");
        Assert.DoesNotContain("Victory", p.Do("wait 1"));
        p.Do("drag Spawner(Clone)/Item(Clone) Slot(Clone)");
        p.Do("click Comprobar");
        p.Do("wait 1");
        p.AssertTheGameEndedWithStars(2);
    }
}

public class GameAnalyticsTests
{
    [Fact]
    public void J33_AGameRecordsItsStartAndItsCompletionWithTheStars()
    {
        using PlayerRun p = PlayerRun.Game("dnd1", "0", true);
        p.Do("drag \"Item(Clone) - g_flower/Picture\" Slot(Clone)");
        p.Do("drag \"Item(Clone) - g_root/Picture\" 540,804");
        p.Do("click Comprobar");
        Assert.Contains("¡Excelente!", p.Do("wait 1"));
        p.Dispose();
        string[] tEvents = Regex.Matches(p.Log, "(?m)^Log: GameAnalytics: (.*)$").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(4, tEvents.Length);
        Assert.Matches("^progression Start activity_gameID 5 activity_unitID \\d+$", tEvents[0]);
        Assert.Equal("design activity_gameID  5", tEvents[1]);
        Assert.Matches("^progression Complete activity_gameID 5 activity_unitID \\d+ 3$", tEvents[3]);
    }
}

/// <summary>What the screen cannot show: colours, the unlocked card's margins, the help after a pause, a count of played games.</summary>
[Collection("in-process")]
public class GameRuleTests
{
    [Fact]
    public void HighlightAndShakeColoursAndACountOfNoPlayedGames()
    {
        InProcess.Up();
        // A count of zero is met even when no saved game has a star.
        CGameSave.Reset();
        CGameSave.Inst.SetGameStars(10, 500, 0, 0);
        Assert.True(CGameSave.Inst.PlayedGames(0));
        Image tOption = new GameObject("Option").AddComponent<Image>();
        MultipleChoiceOption o = tOption.gameObject.AddComponent<MultipleChoiceOption>();
        Image tPicture = new GameObject("Picture").AddComponent<Image>();
        tPicture.color = Color.blue;
        tPicture.gameObject.AddComponent<ShakeImageUI>().go = tPicture.gameObject;
        Engine.RunFrames(1);
        // An option lit in a colour shows it until Restore.
        o.Highlight(Color.green);
        Assert.Equal(Color.green, tOption.color);
        o.Restore();
        Assert.Equal(Color.white, tOption.color);
        // Shake-only feedback gives the picture back its own colour.
        tPicture.GetComponent<ShakeImageUI>().StartFeedback(true);
        Engine.RunSeconds(0.5f);
        Assert.Equal(Color.blue, tPicture.color);
        UnityEngine.Object.Destroy(tOption.gameObject);
        UnityEngine.Object.Destroy(tPicture.gameObject);
    }

    [Fact]
    public void UnPauseHidesTheHelpAndAWonCardFillsItsHolder()
    {
        InProcess.Up();
        // The fill game on its backup data; a tap takes its help away, the pause shows it again.
        Scenes.Register();
        GlobalValues.Inst.Set("_cardData", Scenes.Assets.Cards);
        Engine.LoadSceneNow(Engine.SceneIndex("fill"));
        Engine.RunSeconds(1);
        foreach (bool tDown in new[] { true, false }) { Input.SetPointer(new Vector2(540, 960), tDown); Engine.RunFrames(2); }
        GameUI.Inst.Pause();
        Engine.RunFrames(2);
        DoozyUI.UIElement tHelp = GameUI.Inst.transform.Find("Help").GetComponent<DoozyUI.UIElement>();
        Assert.True(GameManager.Inst.IsPaused() && tHelp.isVisible);
        // UnPause hides it as a tap does.
        GameUI.Inst.UnPause();
        Assert.False(GameManager.Inst.IsPaused() || tHelp.isVisible);
        // A won card fills its holder with zero margins.
        GameUI.Inst.ShowCardUnlocked(4);
        RectTransform tCard = (RectTransform)GameUI.Inst.transform.Find("CardUnlocked/CardHolder").GetChild(0);
        Assert.Equal((Vector2.zero, Vector2.zero), (tCard.offsetMin, tCard.offsetMax));
    }
}

/// <summary>What the server's JSON of a game and of an extra content becomes, as CCourse reads it.</summary>
public class CourseDataTests
{
    static UnityEngine.Vector2 V(float x, float y) => new UnityEngine.Vector2(x, y);

    [Fact]
    public void AGamesItemsKeepTheirOwnSlotsAndPositionTheExtraSlotsAreReadAndExtraContentsGetTheirKind()
    {
        CCourse.Game g = new CCourse.Game();
        g.ApplyData(SimpleJSON.JSON.Parse("""
            {"id":1,"type":"dnd2","extras":[{"extra":"e.png"}],"extra_slots":[{"x":5,"y":6},{"x":7,"y":8}],
            "items":[{"x":1,"y":2,"slots":[{"x":3,"y":4}]},{"position":{"x":9,"y":10}}]}
            """));
        Assert.Equal(new[] { V(5, 6), V(7, 8) }, g.extraSlots);
        Assert.Equal(new[] { V(3, 4) }, g.items[0].slots);
        Assert.Equal((V(1, 2), V(9, 10)), (g.items[0].position, g.items[1].position));
        CCourse.ExtraContent d = new CCourse.ExtraContent(), p = new CCourse.ExtraContent();
        d.ApplyData(SimpleJSON.JSON.Parse("""{"id":2,"type":"dialogue","lines":[{"line":"Hola"}]}"""));
        p.ApplyData(SimpleJSON.JSON.Parse("""{"id":3,"type":"curiosity","text":"Dato"}"""));
        Assert.Equal((CCourse.ExtraContent.ContentType.Dialogue, CCourse.ExtraContent.ContentType.TextPopup), (d.contentType, p.contentType));
    }
}

using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class TriviaTests
{
    static string Shown(string aScreen, string aName) => Regex.Match(aScreen, "(?m)^\\s*" + aName + ": \"([^\"]*)\"").Groups[1].Value;
    static string[] Books(string aScreen) => Regex.Matches(aScreen, "Book(\\w+)\\(Clone\\)").Select(m => m.Groups[1].Value).ToArray();

    /// <summary>Spins, checks the question belongs to the category shown, answers (right: the asset's options[0]) and waits for the feedback; returns the category name.</summary>
    static string Answer(PlayerRun p, bool aRight)
    {
        p.Do("click Girar");
        string s = p.Do("wait 20");
        string tQuestion = Shown(s, "QuestionText");
        int tCat = int.Parse(Regex.Match(s, @"CategoryImage: \[img trivia_q_(\d)\]").Groups[1].Value);
        CTriviaData.Question q = Scenes.Trivia.categories[tCat].questions.FirstOrDefault(x => x.question == tQuestion);
        Assert.True(q != null, tQuestion + " is no question of category " + tCat);
        p.Do("click " + q.options[aRight ? 0 : 1]);
        p.Do("wait 3");
        Assert.DoesNotContain("!!", p.Screen);
        return Scenes.Trivia.categories[tCat].name;
    }

    [Fact]
    public void J28_SpinAnswerComboLevelRecordAndBack()
    {
        string tDir;
        using (PlayerRun p = new PlayerRun())
        {
            tDir = p.Dir;
            string s = p.Do("scene trivia");
            Assert.Equal(("1", "0", "5"), (Shown(s, "Level"), Shown(s, "Combo"), Shown(s, "Record")));
            for (int i = 1; i <= 6; i++)
            {
                string tCat = Answer(p, true);
                s = p.Screen;
                Assert.Equal(i.ToString(), Shown(s, "Combo"));
                // Level 2 at combo 3 and 3 at 6, when the stacked books go; else one book more, the last of the answer's category.
                Assert.Equal((1 + i / 3).ToString(), Shown(s, "Level"));
                string[] tBooks = Books(s);
                if (i % 3 == 0) Assert.Empty(tBooks);
                else { Assert.Equal(i % 3, tBooks.Length); Assert.Equal(tCat, tBooks[^1]); }
                Assert.Equal(Math.Max(i, 5).ToString(), Shown(s, "Record"));
            }
            Assert.Contains("¡Nuevo récord!", p.Screen);
            Answer(p, true);
            Answer(p, false);
            s = p.Screen;
            Assert.Equal(("1", "0", "7"), (Shown(s, "Level"), Shown(s, "Combo"), Shown(s, "Record")));
            Assert.Empty(Books(s));
            Assert.DoesNotContain("¡Nuevo récord!", s);

            p.Expect("click Volver", "¿Seguro que deseas volver al menu?");
            Assert.DoesNotContain("¿Seguro", p.Do("click No"));
            p.Do("click Volver");
            p.Expect("click Sí", "== mainmenu ==");
        }
        using (PlayerRun p = new PlayerRun(tDir))
            Assert.Equal("7", Shown(p.Do("scene trivia"), "Record"));
    }

    [Fact]
    public void PastTheLastLevelTheLevelStaysAndAMissResetsIt()
    {
        using PlayerRun p = new PlayerRun();
        p.Do("scene trivia");
        for (int i = 0; i < 10; i++) Answer(p, true);
        Assert.Equal(("4", "10"), (Shown(p.Screen, "Level"), Shown(p.Screen, "Combo")));
        Answer(p, false);
        Assert.Equal(("1", "0"), (Shown(p.Screen, "Level"), Shown(p.Screen, "Combo")));
    }
}

using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class TriviaTests
{
    static string[] Books(string aScreen) => Regex.Matches(aScreen, "Book(\\w+)\\(Clone\\)").Select(m => m.Groups[1].Value).ToArray();

    /// <summary>Spins, checks the question belongs to the category shown, answers (right: the asset's options[0]) and waits for the feedback; returns the category name.</summary>
    static string Answer(PlayerRun p, bool aRight)
    {
        p.Do("click Girar");
        p.Do("wait 20");
        string tQuestion = p.ShownText("QuestionText");
        int tCat = int.Parse(Regex.Match(p.Screen, @"CategoryImage: \[img trivia_q_(\d)\]").Groups[1].Value);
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
            // The main menu's first start wipes saved data: it runs first, as for a user.
            p.Do("click Saltar");
            p.Do("wait 1");
            p.Do("scene trivia");
            Assert.Equal(("1", "0", "5"), (p.ShownText("Level"), p.ShownText("Combo"), p.ShownText("Record")));
            for (int i = 1; i <= 10; i++)
            {
                string tCat = Answer(p, true);
                Assert.Equal(i.ToString(), p.ShownText("Combo"));
                // Level 2 at combo 3, 3 at 6 and 4 at 9, when the stacked books go; past the last level it stays.
                Assert.Equal((1 + Math.Min(i, 9) / 3).ToString(), p.ShownText("Level"));
                // Else one book more, the last of the answer's category.
                string[] tBooks = Books(p.Screen);
                if (i % 3 == 0) Assert.Empty(tBooks);
                else if (i < 9) { Assert.Equal(i % 3, tBooks.Length); Assert.Equal(tCat, tBooks[^1]); }
                Assert.Equal(Math.Max(i, 5).ToString(), p.ShownText("Record"));
            }
            Assert.Contains("¡Nuevo récord!", p.Screen);
            Answer(p, false);
            Assert.Equal(("1", "0", "10"), (p.ShownText("Level"), p.ShownText("Combo"), p.ShownText("Record")));
            Assert.Empty(Books(p.Screen));
            Assert.DoesNotContain("¡Nuevo récord!", p.Screen);

            p.Expect("click Volver", "¿Seguro que deseas volver al menu?");
            Assert.DoesNotContain("¿Seguro", p.Do("click No"));
            p.Do("click Volver");
            p.Expect("click Sí", "== mainmenu ==");
        }
        using (PlayerRun p = new PlayerRun(tDir))
        {
            p.Do("scene trivia");
            Assert.Equal("10", p.ShownText("Record"));
        }
    }
}

/*
 * Plays the true/false, cat quiz, puzzle, memory and notifications games end to end through
 * PlayerRun, each step a typed command followed by a read of the printed screen. Tests find the
 * right answers by matching the screen's text or sprites against tables or regular expressions.
 * They answer some cards wrong on purpose and finally check the end menu's stars, so the lower
 * score for a retry is covered. A game starts either straight on its scene with a seed, or after
 * signing in, from unit 10's games page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class MissingGameTests
{
    [Fact]
    public void J22_TrueFalseSwipesAndAWrongCardComesBackFromTheBottom()
    {
        using PlayerRun p = PlayerRun.Game("truefalse");
        Dictionary<string, string> tSide = new Dictionary<string, string> { ["El Sol es una estrella."] = "right", ["Los peces respiran fuera del agua."] = "left" };
        // The one-second wait lets the next card come up before the object named Text is read.
        string Card() { p.Do("wait 1"); return p.ShownText("Text"); }
        // Gives the side opposite the card's right one; a text missing from tSide throws.
        string Wrong(string aText) => tSide[aText] == "right" ? "left" : "right";
        // First card wrong: it goes under the other one, which is answered right.
        string tFirst = Card();
        p.Do("swipe " + Wrong(tFirst));
        string tSecond = Card();
        Assert.NotEqual(tFirst, tSecond);
        p.Do("swipe " + tSide[tSecond]);
        // Alone in the deck, it comes back; wrong again, it comes back again, then right: 0 + 10 + 0 + 5 of 20.
        Assert.Equal(tFirst, Card());
        p.Do("swipe " + Wrong(tFirst));
        Assert.Equal(tFirst, Card());
        p.Do("swipe " + tSide[tFirst]);
        // The wait lets the end menu come up after the last swipe, before its stars are checked.
        p.Do("wait 1.5");
        p.AssertTheGameEndedWithStars(2);
    }

    [Fact]
    public void J23_CatGameSpendsAWrongOptionAndGoesOnWithTheRightOne()
    {
        using PlayerRun p = PlayerRun.Game("cat");
        Dictionary<string, (string right, string wrong)> tAnswers = new Dictionary<string, (string, string)>
        {
            ["¿Qué planeta es el más cercano al Sol?"] = ("Mercurio", "Júpiter"), ["¿Cuántas patas tiene una araña?"] = ("Ocho", "Seis")
        };
        string tFirst = p.ShownText("Question");
        p.Do("click " + tAnswers[tFirst].wrong);
        // The wrong option's button is printed as off, with its label on the next line.
        Assert.Matches("\\[button off\\]\\n\\s+Label: \"" + tAnswers[tFirst].wrong + "\"", p.Screen);
        // A wrong click keeps the same question, so the player must answer it again.
        Assert.Equal(tFirst, p.ShownText("Question"));
        p.Do("click " + tAnswers[tFirst].right);
        p.Do("wait 2");
        string tSecond = p.ShownText("Question");
        Assert.NotEqual(tFirst, tSecond);
        // No button is off on the new question, so the spent option does not carry over.
        Assert.DoesNotContain("[button off]", p.Screen);
        // A retry and a right answer: 5 + 10 of 20.
        p.Do("click " + tAnswers[tSecond].right);
        p.Do("wait 2");
        p.AssertTheGameEndedWithStars(2);
    }

    [Fact]
    public void J24_PuzzleTurnsEveryPieceUprightInBothPicturesOfTheServersGame()
    {
        using PlayerRun p = PlayerRun.GameFromTheGamesPage("Rompecabezas", true, "--seed", "0");
        // Maps each piece number (a single digit) to its holder's turn in degrees; a holder with
        // no "turned" part counts as 0.
        Dictionary<int, int> Turns(string s) => Regex.Matches(s, "Piece (\\d): .*\\n\\s+Holder: \\[img mask(?: turned (\\d+)°)?\\]")
            .ToDictionary(m => int.Parse(m.Groups[1].Value), m => m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0);
        // Clicks the piece, then waits for its turn to finish and reads all the angles again.
        Dictionary<int, int> Turn(int k) { p.Do("click Piece " + k); return Turns(p.Do("wait 1.1")); }
        foreach (string tPicture in new[] { "g_puzzle1", "g_puzzle2" })
        {
            Dictionary<int, int> t = Turns(p.Screen);
            Assert.Equal(4, t.Count);
            Assert.Equal(4, Regex.Matches(p.Screen, "Picture: \\[img " + tPicture).Count);
            // At least one piece starts off upright, so the picture is not solved from the start.
            Assert.Contains(t.Values, v => v != 0);
            // In the first picture, the piece ranked first by (360 − angle) % 360 (0° ranks 0,
            // 270° ranks 90, 90° ranks 270) is turned upright, then turned once more.
            if (tPicture == "g_puzzle1")
            {
                // A wrong move: an upright piece turned away.
                int k = t.Keys.OrderBy(i => (360 - t[i]) % 360).First();
                while (t[k] != 0) t = Turn(k);
                t = Turn(k);
                Assert.Equal(90, t[k]);
            }
            // Each click replaces t, so every while test reads the angles after the last turn.
            foreach (int k in t.Keys.ToList())
                while (t[k] != 0) t = Turn(k);
            if (tPicture == "g_puzzle1")
            {
                // A piece of the next picture tapped at its first frame, before any sound was played on it, turns (seed 0: not upright).
                for (int i = 0; i < 90 && !p.Do("wait 0.03").Contains("g_puzzle2"); i++) { }
                // The loop above checks every 0.03 s, at most 90 times, for the second picture.
                // The click's screen is read without waiting, so an angle that is not a multiple
                // of 90 shows that the piece is already turning.
                Assert.NotEqual(0, Turns(p.Do("click Piece 1"))[1] % 90);
                p.Do("wait 1.1");
            }
            else
                p.Do("wait 2");
        }
        // The first picture only as a retry: 5 + 10 of 20.
        p.AssertTheGameEndedWithStars(2);
    }

    [Fact]
    public void J25_MemoryFlipsTwoCardsKeepsPairsUpAndTurnsMissesBack()
    {
        // Seed 1 deals two different pictures on the first two places, so the first try misses.
        using PlayerRun p = PlayerRun.Game("memory", "1");
        // The faces of the four places, in order: null while face down.
        List<string> Faces(string s) => Regex.Matches(s, "\\[sprite card_back\\]|Image: \\[sprite (\\w+)\\]").Select(m => m.Groups[1].Success ? m.Groups[1].Value : null).ToList();
        // All four places start face down.
        Assert.Equal(new string[4], Faces(p.Screen));
        Dictionary<int, string> tKnown = new Dictionary<int, string>();
        // Slots are numbered from 1, Faces from 0. Every face seen is remembered in tKnown.
        string Flip(int k) { p.Do("click Slot " + k); return tKnown[k] = Faces(p.Do("wait 0.4"))[k - 1]; }
        HashSet<string> tMissed = new HashSet<string>();
        int tScore = 0;
        List<int> tLeft = new List<int> { 1, 2, 3, 4 };
        while (tLeft.Count > 0)
        {
            int a = tLeft.First(k => !tKnown.ContainsKey(k));
            string x = Flip(a);
            // Looks for a face already seen that matches x. FirstOrDefault gives 0 when there is
            // none, and 0 is no slot.
            int b = tLeft.FirstOrDefault(k => k != a && tKnown.GetValueOrDefault(k) == x);
            if (b == 0) b = tLeft.First(k => k != a && !tKnown.ContainsKey(k));
            string y = Flip(b);
            // Exactly two cards are face up besides the pairs already matched.
            Assert.Equal(2, Faces(p.Screen).Count(f => f != null) - (4 - tLeft.Count));
            p.Do("wait 1.2");
            if (x == y)
            {
                Assert.Equal(2, Regex.Matches(p.Screen, "Image: \\[sprite " + x + "\\]\\n\\s*Match: \\[sprite match\\]").Count);
                // A pair whose face was missed before scores 5, a pair found the first time 10.
                tScore += tMissed.Contains(x) ? 5 : 10;
                tLeft.Remove(a);
                tLeft.Remove(b);
            }
            else
            {
                // Both turned back.
                Assert.Equal(tLeft.Count, Faces(p.Screen).Count(f => f == null));
                tMissed.Add(x);
                tMissed.Add(y);
            }
        }
        Assert.NotEmpty(tMissed);
        // Stars are 3 × score / 20 in integer division, at least 1, e.g. 15 gives 2 and 20 gives
        // 3.
        p.AssertTheGameEndedWithStars(System.Math.Max(1, tScore * 3 / 20));
    }

    [Fact]
    public void J27_NotificationsSortedBySwipingAndAWrongOneFallsAgain()
    {
        using PlayerRun p = PlayerRun.GameFromTheGamesPage("Notificaciones", true);
        string[] tRight = { "g_leaf", "g_seed" };
        List<string> tIcons = Regex.Matches(p.Do("wait 3"), "Icon: \\[sprite (\\w+)\\]").Select(m => m.Groups[1].Value).ToList();
        Assert.Equal(new[] { "g_leaf", "g_seed", "g_stone", "g_volcano" }, tIcons.OrderBy(i => i));
        // Gives the right-hand point when the icon's belonging to tRight equals aRight, else the
        // left-hand point, so false gives the wrong side.
        string Side(int i, bool aRight) => tRight.Contains(tIcons[i]) == aRight ? "1000,960" : "80,960";
        p.Do("drag \"Notification 1\" " + Side(0, false));
        p.Do("wait 1");
        // After the wrong drag the game is not over.
        Assert.DoesNotContain("Victory", p.Screen);
        for (int i = 0; i < 4; i++) { p.Do("drag \"Notification " + (i + 1) + "\" " + Side(i, true)); p.Do("wait 0.5"); }
        // 0 + 5 + 10 × 3 of 40.
        p.AssertTheGameEndedWithStars(2);
    }

    [Fact]
    public void RestartDealsTheNotificationsAgainWithTheScoreFromZero()
    {
        using PlayerRun p = PlayerRun.Game("notifications");
        void Sort(bool aFirstWrong)
        {
            List<string> tIcons = Regex.Matches(p.Do("wait 3"), "Icon: \\[sprite (\\w+)\\]").Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(new[] { "g_plant", "g_volcano" }, tIcons.OrderBy(i => i));
            for (int i = aFirstWrong ? -1 : 0; i < 2; i++)
            {
                // At i = −1, notification 1 goes to the wrong side (g_plant to the left). From i =
                // 0 on, each goes to its right side, so notification 1 is sorted twice.
                bool tRight = (tIcons[System.Math.Max(i, 0)] == "g_plant") == (i >= 0);
                p.Do("drag \"Notification " + (System.Math.Max(i, 0) + 1) + "\" " + (tRight ? "1000,960" : "80,960"));
                p.Do("wait 0.5");
            }
        }
        Sort(true);
        p.AssertTheGameEndedWithStars(2);
        p.Do("click Reiniciar");
        // After the restart the help shows again and must be tapped away.
        p.TapTheGameHelpAway("wait 1");
        Assert.DoesNotContain("Victory", p.Screen);
        // Two new notifications in place of the docked ones, and no miss counted from before.
        Sort(false);
        // A full score after the restart shows that the miss from the first round is not counted.
        p.AssertTheGameEndedWithStars(3);
    }
}

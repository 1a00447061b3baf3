/*
 * Drives the Memory, mental-arithmetic and focus-square mini-games through scripted Play commands
 * and checks their live components and flowchart variables. The Memory helpers work together:
 * Cards rereads the controller's field on every call, PairOf finds a matching card by sprite, and
 * ClickCard turns an array index into the ordinal among still-active cards that the click command
 * uses. The arithmetic helpers read the task text, compute the result with Util.Evaluate and pick
 * an answer button whose label does or does not match it. Waits move the game clock, so the timing
 * checks depend on how long each Play step waits.
 */
using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CardGameTests : GameTest
{
    // Memory

    static MemoryGameCard[] Cards { get { return Get<MemoryGameController>("Memory").GameField; } }

    static string ClickCard(int index)
    {
        // Counts the active cards up to and including this index, so cleared cards are skipped.
        // For example, with card 1 already cleared, index 3 counts cards 0, 2 and 3 and gives
        // "click Card 3".
        int n = Cards.Take(index + 1).Count(c => c.gameObject.activeSelf);
        return "click Card " + n;
    }

    static int PairOf(int index)
    {
        // The other card with the same sprite, compared by reference so the card never matches
        // itself; FindIndex returns -1 when there is none.
        return System.Array.FindIndex(Cards, c => c != Cards[index] && c.Image.sprite == Cards[index].Image.sprite);
    }

    static bool FaceUp(int index)
    {
        // Face up means the image child is active; the card's own object stays active until its
        // pair is cleared.
        return Cards[index].Image.gameObject.activeSelf;
    }

    [Fact]
    public void Memory_CardsShownThenHidden_PairsClear_AllClearedWins()
    {
        Play("wait 1", "open Memory", "wait 1");
        // The cards are shown one second after opening and are all face down 4.5 seconds later.
        Assert.All(Enumerable.Range(0, 12), i => Assert.True(FaceUp(i)));
        Play("wait 4.5");
        Assert.All(Enumerable.Range(0, 12), i => Assert.False(FaceUp(i)));

        // Picks card 1 unless it is card 0's pair, then card 2, so these two clicks are a
        // mismatch.
        int other = PairOf(0) == 1 ? 2 : 1;
        Play(ClickCard(0), ClickCard(other), "wait 0.5");
        Assert.False(FaceUp(0));
        Assert.False(FaceUp(other));
        // A mismatch turns both cards back but leaves card 0 on the field.
        Assert.True(Cards[0].gameObject.activeSelf);

        // Clears the remaining pairs in index order and collects every log, because the win can be
        // reported during any Play call. Cards already cleared as the pair of an earlier index are
        // skipped by the activeSelf check.
        string log = "";
        for (int i = 0; i < 12; i++)
            if (Cards[i].gameObject.activeSelf)
            {
                int pair = PairOf(i);
                log += Play(ClickCard(i), ClickCard(pair), "wait 0.5");
                Assert.False(Cards[pair].gameObject.activeSelf);
            }
        log += Play("wait 1");
        Assert.Contains("MemoryChart: Win", log);
        // The reward must lie between 85 and 95.
        Assert.InRange(Var("MemoryChart", "gameReward"), 35 + 50, 35 + 60);
    }

    [Fact]
    public void Memory_SameCardTwiceTurnsBack_ASinglePickTurnsBackAfterThreeSeconds_TimeoutLoses_AndForgetsThePick()
    {
        // Waiting 6 seconds gets past the reveal, so the clicks act on face-down cards.
        Play("wait 1", "open Memory", "wait 6");
        // Clicking one card twice is not a pair: it turns back and stays on the field.
        Play(ClickCard(0), ClickCard(0), "wait 0.5");
        Assert.True(Cards[0].gameObject.activeSelf);
        Assert.False(FaceUp(0));

        // A lone pick is still up at 2.5 seconds and down by 3.5 seconds.
        Play(ClickCard(3), "wait 2.5");
        Assert.True(FaceUp(3));
        Play("wait 1");
        Assert.False(FaceUp(3));

        // The 54-second wait runs out the game timer; the game logs Lose and hides its object.
        var log = Play("wait 54", ClickCard(0), "wait 2");
        Assert.Contains("MemoryChart: Lose", log);
        Assert.False(Events.Object("Memory").activeSelf);

        Play("open Memory", "wait 5.5");
        // Range(1, 11) covers indices 1 to 11; the chosen card is not card 0's pair. It must stay
        // face up on its own, which shows the card 0 pick made before the loss was not kept.
        int other = Enumerable.Range(1, 11).First(i => i != PairOf(0));
        Play(ClickCard(other), "wait 0.5");
        Assert.True(FaceUp(other));
    }

    // Mental arithmetic

    static string[] Answers()
    {
        // The position in this array, plus one, is the number that Answer sends with the click
        // command.
        return Events.Object("MathGame").GetComponentsInChildren<Button>().Where(b => b.name == "Answer")
            .Select(b => b.GetComponentInChildren<Text>().text).ToArray();
    }

    static string Answer(bool right)
    {
        // Removes "=?" so the rest can be evaluated; the result is cast to int before it is
        // compared with the labels.
        var task = Get<Text>("MathTask").text.Replace("=?", "");
        var answer = ((int)Util.Evaluate(task)).ToString();
        var answers = Answers();
        Assert.Contains(answer, answers);
        // With right true, the first label equal to the answer is chosen; with false, the first
        // label that differs. Labels "7", "12", "9", "3" with answer 12 give "click Answer 2" for
        // right and "click Answer 1" for wrong.
        return "click Answer " + (System.Array.FindIndex(answers, a => (a == answer) == right) + 1);
    }

    [Fact]
    public void Math_RightAnswersScoreAndAddTimeTenRightWinAndTheBestScoreIsKept()
    {
        Play("wait 1", "open MathGame", "wait 1");
        Assert.Equal(4, Answers().Distinct().Count());
        Play(Answer(true));
        Assert.Equal("1", Get<Text>("MathScore").text);
        // After one right answer the score shows 1 and the timer shows 34.
        Assert.Equal("34", Get<Text>("MathTimer").text);
        for (int i = 0; i < 9; i++)
            Play(Answer(true));
        // Two wrong answers after ten right ones do not end the game; the win comes when the timer
        // runs out, and 10 is saved as the best score.
        Play(Answer(false));
        Play(Answer(false));
        var log = Play("wait 80");
        Assert.Contains("MathChart: Win", log);
        Assert.Equal("10", Saved("MATH-bestScore"));

        // Reopening resets the score to 0 but shows the saved best score.
        Play("open MathGame", "wait 0.1");
        Assert.Equal("10", Get<Text>("MathBestScore").text);
        Assert.Equal("0", Get<Text>("MathScore").text);
    }

    [Fact]
    public void Math_TheThirdWrongAnswerEndsTheGame_AndAnswersAfterTheEndCountForNothing()
    {
        Play("wait 1", "open MathGame", "wait 1");
        for (int i = 0; i < 10; i++)
            Play(Answer(true));
        Play(Answer(false));
        // Even a second after the second wrong answer, MathChart has logged nothing.
        Assert.DoesNotContain("MathChart", Play(Answer(false)) + Play("wait 1"));
        // The third wrong answer ends the game as a loss; the right answer clicked afterwards
        // leaves the reward at 69.
        var log = Play(Answer(false), Answer(true), "wait 1");
        Assert.Contains("MathChart: Lose", log);
        Assert.Equal(69, Var("MathChart", "gameReward"));
        Assert.False(Events.Object("MathGame").activeSelf);
    }

    // Focus square

    [Fact]
    public void FocusSquare_NinetyNineCardsAndTheMultiplesOfNineCarryTheFocus()
    {
        Play("wait 1", "open MagicSquare", "wait 0.1");
        // Children are read in order, so cards[n - 1] must show the number n.
        var cards = Events.Object("FocusCards").GetComponentsInChildren<MagicSquareCard>();
        Assert.Equal(99, cards.Length);
        var focus = Get<Flowchart>("Focus").GetStringVariable("focus");
        Assert.Contains(focus, "★ ☀ ☂ ☘ ♠ ♣ ♥ ♦ ♪ ☯".Split(' '));
        for (int n = 1; n <= 99; n++)
        {
            Assert.Equal(n.ToString(), cards[n - 1].Number.text);
            // The multiples of nine from 9 to 81 carry the focus symbol; 90 and 99 are not
            // checked.
            if (n % 9 == 0 && n <= 81)
                Assert.Equal(focus, cards[n - 1].Symbol.text);
        }
        var layout = string.Concat(cards.Select(c => c.Symbol.text));
        // The same card components are read again after reopening, and their joined symbols must
        // differ from the first layout.
        Play("close MagicSquare", "open MagicSquare");
        Assert.NotEqual(layout, string.Concat(cards.Select(c => c.Symbol.text)));
    }
}

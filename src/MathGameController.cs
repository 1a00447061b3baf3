/*
 * Runs a timed mental-arithmetic round. Restart resets the state and deals a task, FixedUpdate
 * counts the clock down, and each button press adds either a point or a fail before TestEnd deals
 * the next task or decides the winner. End turns the score into the flowchart's "gameReward"
 * variable, stores a new best score and runs the Win or Lose block, while Close with false records
 * a surrender instead. The shared gameStarted flag gates both the clock and the buttons.
 */
using Fungus;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MathGameController : MonoBehaviour
{
    public Flowchart GameFlowchart;
    public RelationLevelController RelationsController;
    public Text Timer;
    public Text Task;
    public Text Score;
    public Text BestScore;
    public Button[] NumButtons;
    public string Win;
    public string Lose;
    public string Surrendered;

    private bool gameStarted;
    private float time;
    /// <summary>
    /// This is the round length in seconds, and each right answer adds 5 more.
    /// </summary>
    private float partTime = 30; // секунд
    private int bestScore;
    private SavedInt score = new SavedInt(0);
    private SavedInt fails = new SavedInt(0);
    private Player winner = Player.None;

    private int goodAnswer = -1;

    private void FixedUpdate()
    {
        if (gameStarted)
        {
            time -= Time.fixedDeltaTime;
            if (time <= 0)
            {
                // TestEnd clears gameStarted before its 0.5 s wait, so this starts it once.
                this.StartCoroutine(TestEnd());
            }
        }
    }

    private void OnGUI()
    {
        if (time > 0)
        {
            Timer.text = (int)time + string.Empty;
        }
        else
        {
            Timer.text = "0";
        }
        Score.text = score.Value + string.Empty;
        BestScore.text = bestScore + string.Empty;
    }

    private void OnEnable()
    {
        StartCoroutine(Restart());
    }

    public void OnNumClick(int num)
    {
        // Answers count only while the round runs, not during the wait after it ends.
        if (!gameStarted)
        {
            return;
        }
        // The pressed button's own label is parsed, so it counts as right only if GenerateTask
        // wrote the answer there.
        string ans = NumButtons[num].GetComponentInChildren<Text>().text;
        if (int.Parse(ans) == goodAnswer)
        {
            score.Change(1);
            time += 5;
        }
        else
        {
            fails.Change(1);
        }
        StartCoroutine(TestEnd());
    }

    IEnumerator TestEnd()
    {
        // The round ends when the clock runs out or on a third wrong answer; winning needs at
        // least 10 right answers and fewer than 3 fails.
        if (time <= 0 || fails.Value >= 3)
        {
            if (score.Value >= 10 && fails.Value < 3)
            {
                winner = Player.Human;
            }
            else
            {
                winner = Player.AI;
            }
        }
        else
        {
            this.GenerateTask();
            yield break;
        }
        // This is cleared before the wait so that FixedUpdate and the buttons stop starting new
        // checks.
        gameStarted = false;
        yield return new WaitForSeconds(0.5f);
        End();
    }

    private void End()
    {
        gameStarted = false;
        string winStr = Win;
        // The reward grows faster than the score: a score of 8 gives 8 * 1.8 * 3 + 8 = 51.2,
        // truncated to 51, plus RelationLevel / 1.5 truncated, which is 2 at level 3.
        GameFlowchart.SetIntegerVariable("gameReward", ((int)(score.Value * 1.8f * Mathf.Sqrt(1 + score.Value) + score.Value)) + (int)(RelationsController.RelationLevel / 1.5f));
        if (winner == Player.Human)
        {
            winStr = Win;
        }
        else if (winner == Player.AI)
        {
            winStr = Lose;
        }

        if (score.Value > bestScore)
        {
            bestScore = score.Value;
            SavedPrefs.SetInt("MATH-bestScore", bestScore);
        }
        GameFlowchart.ExecuteBlock(winStr);
        this.Close(true);
    }

    private void GenerateTask()
    {
        string result = string.Empty;
        string sign = "+";
        this.goodAnswer = 2;
        // The task starts as 1+1 or 1-1, so the running answer starts at 2 or 0.
        if (Random.Range(0, 100) < 50)
        {
            sign = "-";
            this.goodAnswer = 0;
        }
        int firstNum = 1;
        int secondNum = 1;
        result = firstNum + sign + secondNum;
        // Chains get longer as the score rises: a score of 5 gives 4 + 2 = 6 more terms, each 0 or
        // 1, added or subtracted.
        int GapCount = 4 + (int)(score.Value / 2.5f);
        for (int i = 0; i < GapCount; i++)
        {
            int num = Random.Range(0, 2);
            if (Random.Range(0, 100) < 50)
            {
                sign = "-";
                this.goodAnswer -= num;
            }
            else
            {
                sign = "+";
                this.goodAnswer += num;
            }
            result += sign + num;
        }
        Task.text = result + "=?";
        List<int> nums = new List<int>();
        // The button values are consecutive integers starting 0 to 3 below the answer, and they
        // are shuffled so the right one moves around.
        int minMax = Random.Range(-3, 1);
        for (int i = 0; i < this.NumButtons.Length; i++)
        {
            int num = this.goodAnswer + (i + minMax);
            nums.Add(num);
        }
        Util.Shuffle(nums);
        Util.Shuffle(nums);
        for (int i = 0; i < this.NumButtons.Length; i++)
        {
            NumButtons[i].GetComponentInChildren<Text>().text = nums[i] + string.Empty;
        }
    }

    IEnumerator Restart()
    {
        bestScore = SavedPrefs.GetInt("MATH-bestScore", 0);
        score = new SavedInt(0);
        fails = new SavedInt(0);
        winner = Player.None;
        time = partTime;
        GenerateTask();
        // A short delay passes before the clock runs and answers are accepted.
        yield return new WaitForSeconds(0.05f);
        gameStarted = true;
    }

    public void Close(bool hasWinner)
    {
        // Leaving without a result costs 5 and runs the Surrendered block; when there is a winner,
        // End has already set the reward.
        if (!hasWinner)
        {
            GameFlowchart.SetIntegerVariable("gameReward", -5);
            GameFlowchart.ExecuteBlock(Surrendered);
        }
        this.gameObject.SetActive(false);
    }
}

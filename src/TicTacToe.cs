/*
 * Plays tic-tac-toe between the player and an AI on a 3×3 board stored row by row in GameField,
 * with index = column + row * 3. Restart clears the board, adds one to the saved game count and
 * randomly picks who starts. Both sides move through SetTurn, which accepts a move only from the
 * side whose turn it is and only onto a free cell. It then sets currentPlayer to None while the
 * Turn coroutine fades the mark in. Turn checks for a result and either passes the turn or calls
 * End, which saves scores and hands a reward to the Fungus flowchart. The AI plays from
 * FixedUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.UI;

public class TicTacToeController : MonoBehaviour {

    public Player[] GameField;
    public Image[] GameFieldImages;
    public Sprite Tic;
    public Sprite Tac;
    /// <summary>
    /// None while a mark is fading in or after the game ends; FixedUpdate and SetTurn both check
    /// it.
    /// </summary>
    private Player currentPlayer = Player.None;
    /// <summary>
    /// The side that made the latest move; Turn uses it to hand the turn to the other side.
    /// </summary>
    private Player lastPlayer = Player.None;
    private Player winner = Player.None;

    public Text PlayerScore;
    public Text TsundereScore;
    public Text TotalScore;

    public Flowchart GameFlowchart;
    public RelationLevelController RelationsController;
    public string Win;
    public string Lose;
    public string Standoff;
    public string Error;
    public string Surrendered;

    /// <summary>
    /// AI move preference in order: the centre, then corners, then edges.
    /// </summary>
    int[][] AITurns = new int[3][] { new[] { 4 }, new[] { 0, 2, 6, 8 }, new[] { 1, 3, 5, 7 } };

    /// <summary>
    /// Seconds since Restart, used for the quick-win bonus in End.
    /// </summary>
    float time;
    private SavedInt playerScore;
    private SavedInt tsundereScore;
    private SavedInt totalScore;

     void Awake() {
        playerScore = new SavedInt(SavedPrefs.GetInt("TTTplayer", 0));
        tsundereScore = new SavedInt(SavedPrefs.GetInt("TTTtsundere", 0));
        totalScore = new SavedInt(SavedPrefs.GetInt("TTTtotal", 0));
    }

    void FixedUpdate() {
        time += Time.fixedDeltaTime;

        if (currentPlayer == Player.AI) {
            int winTurn = -1;

            // The AI first takes any cell that completes one of its own lines.
            winTurn = CanWin(Player.AI);
            if (winTurn != -1) {
                SetTurn(Player.AI, winTurn);
                return;
            }

            string error = null;
            winTurn = CanWin(Player.Human);
            if (winTurn != -1) {
                // Eight of the ten values (0 to 7) block the player's winning cell, so the block
                // happens 80% of the time. Otherwise the Error block name is passed along, to run
                // after the AI's move.
                if (UnityEngine.Random.Range(0, 10) < 8) {
                    SetTurn(Player.AI, winTurn);
                    return;
                }
                error = Error;
            }

            for (int i = 0; i < AITurns.Length; i++) {
                var turns = AITurns[i];
                // Shuffles each group by a random key in 0–5.
                var rnds = turns.OrderBy(x => UnityEngine.Random.Range(0, 6)).ToArray();
                // Removes the skipped blocking cell, so the AI cannot fill it by chance; when
                // winTurn is -1, nothing is removed.
                rnds = rnds.Where(x => x != winTurn).ToArray();
                foreach (var r in rnds) {
                    if (IsFree(r)) {
                        SetTurn(Player.AI, r, error);
                        return;
                    }
                }
            }
        }
    }

    void OnEnable() {
        Restart();
    }

    bool IsFree(int field) {
        return GameField[field] == Player.None;
    }

    /// <summary>
    /// Returns the free cell of the first line holding two of the player's marks and one empty
    /// cell, or -1 if there is none. Each free cell adds 1 and each opposing mark subtracts 100, so
    /// only that pattern leaves life at exactly 1. For example, column 1 with marks on 1 and 7 and
    /// cell 4 free returns 4.
    /// </summary>
    int CanWin(Player player) {
        int field = 0;
        int life = 0;
        //vertical
        for (int w = 0; w < 3; w++) {
            field = 0;
            life = 0;
            for (int h = 0; h < 3; h++) {
                int num = w + h * 3;
                if (IsFree(num)) {
                    field = num;
                    life++;
                } else if (GameField[num] != player) {
                    life -= 100;
                }
            }
            if (life == 1) {
                return field;
            }
        }

        //horizontal
        for (int h = 0; h < 3; h++) {
            field = 0;
            life = 0;
            for (int w = 0; w < 3; w++) {
                int num = w + h * 3;
                if (IsFree(num)) {
                    field = num;
                    life++;
                } else if (GameField[num] != player) {
                    life -= 100;
                }
            }
            if (life == 1) {
                return field;
            }
        }

        //diag
        for (int h = 0; h < 2; h++) {
            field = 0;
            life = 0;
            // Diagonal 0 runs 0, 4, 8 with step +1; diagonal 1 runs 2, 4, 6 with step -1.
            int i = h == 0 ? 0 : 2;
            int j = 0;
            int step = h == 0 ? 1 : -1;
            for (int s = 0; s < 3; s++) {
                int num = i + j * 3;
                if (IsFree(num)) {
                    field = num;
                    life++;
                } else if (GameField[num] != player) {
                    life -= 100;
                }
                i += step;
                j++;
            }
            if (life == 1) {
                return field;
            }
        }

        return -1;
    }

    void Restart() {
        winner = Player.None;
        time = 0;
        // Each Restart, and so each enable of the object, counts as one game in the saved total.
        totalScore.Change(1f);
        SavedPrefs.SetInt("TTTtotal", totalScore.Value);
        PlayerScore.text = playerScore + string.Empty;
        TsundereScore.text = tsundereScore + string.Empty;
        TotalScore.text = totalScore + string.Empty;

        for (int i = 0; i < GameField.Length; i++) {
            GameField[i] = Player.None;
            // Makes every cell transparent until Turn fades a sprite in.
            GameFieldImages[i].color = new Color(1, 1, 1, 0);
        }
        currentPlayer = UnityEngine.Random.Range(0, 2) == 0 ? Player.Human : Player.AI;
    }

    void End() {
        var block = Win;
        currentPlayer = Player.None;
        if (winner == Player.Human) {
            playerScore.Change(1);
            SavedPrefs.SetInt("TTTplayer", playerScore.Value);
            // The win reward is 20, plus the seconds under 30, plus the relation level divided by
            // 1.2, truncated. For example, a win after 12 s at level 10 gives 20 + 18 + 8 = 46.
            GameFlowchart.SetIntegerVariable("gameReward", 20 + (int)(30 - time > 0 ? 30 - time : 0) + (int)(RelationsController.RelationLevel / 1.2f));
            block = Win;
        } else if (winner == Player.AI) {
            tsundereScore.Change(1);
            SavedPrefs.SetInt("TTTtsundere", tsundereScore.Value);
            // For example, at level 10 a loss gives 5 + 5 = 10; the draw branch below gives 10 + 5
            // = 15.
            GameFlowchart.SetIntegerVariable("gameReward", 5 + RelationsController.RelationLevel / 2);
            block = Lose;
        } else {
            GameFlowchart.SetIntegerVariable("gameReward", 10 + RelationsController.RelationLevel / 2);
            block = Standoff;
        }
        PlayerScore.text = playerScore + string.Empty;
        TsundereScore.text = tsundereScore + string.Empty;
        GameFlowchart.ExecuteBlock(block);
        Close(true);
    }

    /// <summary>
    /// Checks the three columns, the three rows and the two diagonals through the centre, and
    /// records the winner. It returns false while any cell is free; a full board with no line
    /// returns true with winner None, which End treats as a draw.
    /// </summary>
    bool HasWinner() {
        // check vertical
        for (int i = 0; i < 3; i++) {
            var j = 1;
            Player top = GameField[i + (j - 1) * 3];
            Player mid = GameField[i + j * 3];
            Player low = GameField[i + (j + 1) * 3];
            if (mid != Player.None && mid == top && mid == low) {
                winner = mid;
                return true;
            }
        }

        // check horizontal
        for (int i = 0; i < 3; i++) {
            var j = 1;
            Player left = GameField[(j - 1) + i * 3];
            Player c = GameField[j + i * 3];
            Player right = GameField[(j + 1) + i * 3];
            if (c != Player.None && c == left && c == right) {
                winner = c;
                return true;
            }
        }

        // check diag
        for (int i = 0; i < 2; i++) {
            int midX = 1;
            int midY = 1;
            int step = i == 0 ? 1 : -1;
            // Step 1 checks cells 2, 4, 6; step -1 checks 0, 4, 8.
            Player tl = GameField[(midX + step) + (midY - 1) * 3];
            Player c = GameField[midX + midY * 3];
            Player rb = GameField[(midX - step) + (midY + 1) * 3];
            if (c != Player.None && c == tl && c == rb) {
                winner = c;
                return true;
            }
        }

        // check full
        for (int x = 0; x < 3; x++) {
            for (int y = 0; y < 3; y++) {
                var num = x + y * 3;
                if (IsFree(num)) {
                    return false;
                }
            }
        }
        winner = Player.None;
        return true;
    }

    public void OnHumanTurn(int field) {
        SetTurn(Player.Human, field);
    }

    public void SetTurn(Player player, int field, string phrase = null) {
        if (currentPlayer == player) {
            if (GameField[field] == Player.None) {
                // The player's marks use Tac and the AI's use Tic.
                Sprite sprite = currentPlayer == Player.Human ? Tac : Tic;
                GameField[field] = currentPlayer;
                StartCoroutine(Turn(GameFieldImages[field], sprite, phrase));
                lastPlayer = currentPlayer;
                // No side can move until Turn hands the turn back.
                currentPlayer = Player.None;
            }
        }
    }

    IEnumerator Turn(Image image, Sprite sprite, string phraseBlock) {
        var step = 0.01f;
        var duration = 0.4f;
        image.sprite = sprite;
        // Raises alpha by step / duration each 0.01 s for about 0.4 s, from 0 to about 1.
        for (var t = duration; t >= 0; t -= step) {
            image.color += new Color(0, 0, 0, step / duration);
            yield return new WaitForSeconds(step);
        }
        // After the AI skipped a block, its phrase block runs one second after the fade and before
        // the result is checked.
        if (phraseBlock != null) {
            yield return new WaitForSeconds(1);
            GameFlowchart.ExecuteBlock(phraseBlock);
        }
        if (!HasWinner()) {
            currentPlayer = lastPlayer == Player.AI ? Player.Human : Player.AI;
        } else {
            yield return new WaitForSeconds(0.5f);
            End();
        }
    }

    /// <summary>
    /// Passing false means the player surrendered: it counts as an AI win, sets the reward to -5
    /// and runs the Surrendered block.
    /// </summary>
    public void Close(bool hasWinner) {
        if (!hasWinner) {
            tsundereScore.Change(1f);
            SavedPrefs.SetInt("TTTtsundere", tsundereScore.Value);
            GameFlowchart.SetIntegerVariable("gameReward", -5);
            GameFlowchart.ExecuteBlock(Surrendered);
        }
        gameObject.SetActive(false);
    }
}

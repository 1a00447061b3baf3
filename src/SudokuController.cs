/*
 * Runs a timed 9×9 Sudoku mini-game. Cells are indexed row by row, so id = row * 9 + column. Each
 * time the object is enabled, Restart builds a solved grid from a shifted pattern. It shuffles
 * columns and rows within their bands of three, then empties four random cells per row for the
 * player. Clicking a cell highlights its row and column and disables the number buttons already
 * used in its row, column and box. A number click toggles the cell's value and runs TestEnd, which
 * ends the game when the grid is full or 300 seconds have passed. End hands a reward to the Fungus
 * flowchart and runs the matching block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fungus;
using UnityEngine;
using UnityEngine.UI;

public class SudokuController : MonoBehaviour {

    public Flowchart GameFlowchart;
    public RelationLevelController RelationsController;
    public SudokuButton SudokuButton;
    /// <summary>
    /// Stays None until TestEnd decides the result.
    /// </summary>
    private Player winner = Player.None;

    public RectTransform GameField;
    public Text Timer;
    public Button[] NumButtons;

    public string Win;
    public string Lose;
    public string Surrendered;

    /// <summary>
    /// Length of a round in seconds.
    /// </summary>
    float partTime = 300f;
    bool gameStarted;
    float time;

    private SudokuButton selected;
    private SudokuButton[] buttons;

    void Awake() {
        buttons = new SudokuButton[9 * 9];
        for (int i = 0; i < 9 * 9; i++) {
            // create button
            var sb = Instantiate(SudokuButton, GameField);
            sb.Id = i;
            // sb is declared inside the loop body, so each listener captures its own cell.
            sb.Button.onClick.AddListener(() => OnFieldClick(sb));
            buttons[i] = sb;
        }
    }

    void FixedUpdate() {
        if (gameStarted) {
            time += Time.fixedDeltaTime;
            // When time runs out, TestEnd clears gameStarted before its first yield, so it is
            // started only once.
            if (time >= partTime) {
                StartCoroutine(TestEnd());
            }
        }
    }

    void OnGUI() {
        // Shows whole seconds remaining, clamped so it never drops below 0.
        if (partTime - time > 0) {
            Timer.text = (int)(partTime - time) + string.Empty;
        } else {
            Timer.text = "0";
        }
    }

    void OnEnable() {
        StartCoroutine(Restart());
    }

    /// <summary>
    /// Returns the row containing cell mid. For example, mid 40 is row 4, giving cells 36 to 44.
    /// </summary>
    List<SudokuButton> GetLine(int mid) {
        List<SudokuButton> line = new List<SudokuButton>();
        var yid = mid / 9;
        for (int i = 0; i < 9; i++) {
            var id = yid * 9 + i;
            line.Add(buttons[id]);
        }
        return line;
    }

    /// <summary>
    /// Returns the column containing cell mid. For example, mid 40 is column 4, giving cells 4, 13,
    /// ..., 76.
    /// </summary>
    List<SudokuButton> GetColumn(int mid) {
        List<SudokuButton> column = new List<SudokuButton>();
        var yid = mid / 9;
        var xid = mid - yid * 9;
        for (int i = 0; i < 9; i++) {
            var id = i * 9 + xid;
            column.Add(buttons[id]);
        }
        return column;
    }

    /// <summary>
    /// aX is the box column and aY the box row. Inside the loops, x steps down rows by 9 and y
    /// steps across columns. For example, aX 1 and aY 2 start at 3 + 54 = 57, giving 57–59, 66–68
    /// and 75–77.
    /// </summary>
    List<SudokuButton> GetArea(int aX, int aY) {
        List<SudokuButton> area = new List<SudokuButton>();
        for (int x = 0; x < 3; x++) {
            for (int y = 0; y < 3; y++) {
                var id = aX * 3 + aY * 3 * 9 + x * 9 + y;
                area.Add(buttons[id]);
            }
        }
        return area;
    }

    /// <summary>
    /// The cell itself is included in both its row and its column, so it ends up marked or unmarked
    /// as well.
    /// </summary>
    public void MarkLines(int mid, bool mark) {
        var line = GetLine(mid);
        foreach (var lb in line) {
            if (mark) {
                lb.Mark();
            } else {
                lb.UnMark();
            }
        }
        line = GetColumn(mid);
        foreach (var lb in line) {
            if (mark) {
                lb.Mark();
            } else {
                lb.UnMark();
            }
        }
    }

    /// <summary>
    /// Moves values only, through SetNum. Static flags and colours stay in place, which is why
    /// Restart swaps before it assigns the flags.
    /// </summary>
    public void SwapColumns(int x, int x2) {
        for (int i = 0; i < 9; i++) {
            var stepA = i * 9 + x;
            var stepB = i * 9 + x2;
            var tempNum = buttons[stepA].Num;
            buttons[stepA].SetNum(buttons[stepB].Num);
            buttons[stepB].SetNum(tempNum);
        }
    }

    public void SwapLines(int y, int y2) {
        for (int i = 0; i < 9; i++) {
            var stepA = y * 9 + i;
            var stepB = y2 * 9 + i;
            var tempNum = buttons[stepA].Num;
            buttons[stepA].SetNum(buttons[stepB].Num);
            buttons[stepB].SetNum(tempNum);
        }
    }

    public void OnFieldClick(SudokuButton sb) {
        // Given cells ignore clicks, so they can never become the selection.
        if (sb.Static) { return; }

        // Clears the old selection's highlight before the new one is drawn.
        if (selected != null) {
            MarkLines(selected.Id, false);
            selected.UnMark();
        }
        selected = sb;
        MarkLines(sb.Id, true);
        sb.Select();

        // buttons close
        var yid = sb.Id / 9;
        var xid = sb.Id - yid * 9;
        // Every number button is enabled first, then any value found in the cell's column, row or
        // box disables its button. NumButtons[n - 1] must be the button for n.
        foreach (var nb in NumButtons) {
            nb.interactable = true;
        }
        for (int i = 0; i < 9; i++) {
            var stepA = i * 9 + xid;
            if (buttons[stepA].Num > 0) {
                NumButtons[buttons[stepA].Num - 1].interactable = false;
            }
        }
        for (int i = 0; i < 9; i++) {
            var stepA = yid * 9 + i;
            if (buttons[stepA].Num > 0) {
                NumButtons[buttons[stepA].Num - 1].interactable = false;
            }
        }
        xid = xid / 3;
        yid = yid / 3;
        for (int ax = 0; ax < 3; ax++) {
            for (int ay = 0; ay < 3; ay++) {
                // The box is found from the cell's box row and box column. For example, cell 40
                // lies in box (1, 1), whose base is 27 + 3 = 30, giving 30–32, 39–41 and 48–50.
                var stepA = yid * 9 * 3 + xid * 3 + ax + ay * 9;
                if (buttons[stepA].Num > 0) {
                    NumButtons[buttons[stepA].Num - 1].interactable = false;
                }
            }
        }
        // The cell's own value is re-enabled so the player can press it again, which clears the
        // cell in OnNumClick.
        if (selected != null && selected.Num > 0) {
            NumButtons[selected.Num - 1].interactable = true;
        }
    }

    /// <summary>
    /// Pressing the value a cell already holds sets it back to 0.
    /// </summary>
    public void OnNumClick(int num) {
        if (selected != null) {
            if (selected.Num != num) {
                selected.SetNum(num);
            } else {
                selected.SetNum(0);
            }
            StartCoroutine(TestEnd());
        }
    }

    /// <summary>
    /// A timeout makes the AI the winner. Otherwise, any cell still at 0 ends the check without a
    /// result; once no cell holds 0, the player wins.
    /// </summary>
    IEnumerator TestEnd() {
        if (partTime - time <= 0) {
            winner = Player.AI;
        } else {
            for (int j = 0; j < 9; j++) {
                var column = GetColumn(j);
                foreach (var nb in column) {
                    if (nb.Num == 0) {
                        yield break;
                    }
                }
            }

            for (int j = 0; j < 9; j++) {
                var line = GetLine(j * 9);
                foreach (var nb in line) {
                    if (nb.Num == 0) {
                        yield break;
                    }
                }
            }

            for (int i = 0; i < 3; i++) {
                for (int j = 0; j < 3; j++) {
                    var area = GetArea(i, j);
                    foreach (var nb in area) {
                        if (nb.Num == 0) {
                            yield break;
                        }
                    }
                }
            }

            winner = Player.Human;
        }
        // Cleared before the half-second wait, so FixedUpdate does not start another TestEnd
        // meanwhile.
        gameStarted = false;
        yield return new WaitForSeconds(0.5f);
        End();
    }

    void End() {
        gameStarted = false;
        var block = Win;
        if (winner == Player.Human) {
            // The win reward is 50 plus the remaining seconds, plus the relation level divided by
            // 1.2, truncated. For example, 120 s left at level 10 gives 170 + 8 = 178.
            GameFlowchart.SetIntegerVariable("gameReward", (int)(50 + (partTime - time > 0 ? partTime - time : 0)) + (int)(RelationsController.RelationLevel / 1.2f));

            block = Win;
        } else if (winner == Player.AI) {
            // Loss reward: for example, level 10 gives 20 + 5 = 25.
            GameFlowchart.SetIntegerVariable("gameReward", 20 + RelationsController.RelationLevel / 2);
            block = Lose;
        } else {
            GameFlowchart.SetIntegerVariable("gameReward", 20 + RelationsController.RelationLevel / 2);
        }
        GameFlowchart.ExecuteBlock(block);
        // Passes true, so closing skips the surrender penalty.
        Close(true);
    }

    /// <summary>
    /// Builds a valid base grid: each cell takes (num mod 9) + 1, num grows by 1 per cell and by 3
    /// after each row, with 1 more at each band start. Row 0 therefore reads 1–9, row 1 starts at
    /// 12 (4, 5, ..., 3), row 2 at 24 (7, ...), and row 3 at 37 (2, 3, ..., 1).
    /// </summary>
    IEnumerator Restart() {
        winner = Player.None;
        time = 0;
        selected = null;

        int num = 0;
        for (int i = 0; i < 9; i++) {
            if (i % 3 == 0 && i > 0) {
                num++;
            }
            for (int j = 0; j < 9; j++) {
                var idx = j + (i * 9);
                buttons[idx].SetNum((num - num / 9 * 9) + 1);
                num++;
            }
            num += 3;
        }

        // Swaps stay inside one band of three columns (or rows below), which keeps every row,
        // column and box valid. A pair that picks the same index twice leaves the grid unchanged.
        for (int x = 0; x < 3; x++) {
            for (int i = 0; i < 9; i++) {
                var ix = x * 3 + UnityEngine.Random.Range(0, 3);
                var ix2 = x * 3 + UnityEngine.Random.Range(0, 3);
                SwapColumns(ix, ix2);
            }
        }
        for (int y = 0; y < 3; y++) {
            for (int i = 0; i < 9; i++) {
                var iy = y * 3 + UnityEngine.Random.Range(0, 3);
                var iy2 = y * 3 + UnityEngine.Random.Range(0, 3);
                SwapLines(iy, iy2);
            }
        }
        // All cells start as given; SetEditable then opens some of them for the player.
        foreach (var sb in buttons) {
            sb.Static = true;
            sb.Button.interactable = false;
            sb.UnMark();
        }
        List<int> rnds = new List<int>();
        // For each row, the retry loop picks four distinct columns, so 36 cells become editable
        // and 45 stay as givens.
        for(int i = 0; i < 9; i++) {
            for (int j = 0; j < 4; j++) {
                var idx = UnityEngine.Random.Range(0, 9);
                while (rnds.Contains(idx)) {
                    idx = UnityEngine.Random.Range(0, 9);
                }
                var stepId = i * 9 + idx;
                SetEditable(buttons[stepId]);
                rnds.Add(idx);
            }
            rnds.Clear();
        }
        foreach (var nb in NumButtons) {
            nb.interactable = true;
        }

        // The timer starts only after this half-second pause.
        yield return new WaitForSeconds(0.5f);
        gameStarted = true;
    }

    /// <summary>
    /// Passing false means the player surrendered: the reward is set to -5 and the Surrendered
    /// block runs before the panel is hidden.
    /// </summary>
    public void Close(bool hasWinner) {
        if (!hasWinner) {
            GameFlowchart.SetIntegerVariable("gameReward", -5);
            GameFlowchart.ExecuteBlock(Surrendered);
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Makes a cell editable and empty.
    /// </summary>
    void SetEditable(SudokuButton sb) {
        sb.Static = false;
        sb.Button.interactable = true;
        sb.SetNum(0);
        sb.UnMark();
    }
}

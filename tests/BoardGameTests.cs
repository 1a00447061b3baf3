/*
 * Plays 2048, Sudoku and tic-tac-toe through script commands and checks moves, scores, saved
 * counts and endings. Instead of relying on random spawns, the tests overwrite the live board:
 * Board recycles tiles through Game2048Controller's private Pool, and Field copies a layout into
 * TicTacToeController.GameField. Sudoku answers come from a separate backtracking solver over a
 * flat 81-cell array indexed y * 9 + x, and those answers are then clicked in.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BoardGameTests : GameTest
{
    // 2048

    static Game2048Controller Game2048 { get { return Get<Game2048Controller>("Game2048"); } }

    /// <summary>Lays out the 2048 board from rows of numbers (0 is empty), taking tiles from the game's pool.</summary>
    static void Board(params int[][] rows)
    {
        var game = Game2048;
        // Reads the private Pool field by name, so renaming that field breaks these tests. Every
        // placed tile goes back to the pool first so Dequeue can reuse it, and a layout needing
        // more tiles than the pool holds throws.
        var pool = (Queue<Game2048Tile>)typeof(Game2048Controller).GetField("Pool", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        for (int x = 0; x < 4; x++)
            for (int y = 0; y < 4; y++)
                if (game.GameField[x, y] != null)
                {
                    game.GameField[x, y].gameObject.SetActive(false);
                    pool.Enqueue(game.GameField[x, y]);
                    game.GameField[x, y] = null;
                }
        for (int x = 0; x < 4; x++)
            for (int y = 0; y < 4; y++)
                if (rows[y][x] > 0)
                {
                    var tile = pool.Dequeue();
                    tile.gameObject.SetActive(true);
                    tile.X = x;
                    tile.Y = y;
                    tile.SetNum(rows[y][x]);
                    game.GameField[x, y] = tile;
                }
    }

    static int[] Row(int y)
    {
        // Tile numbers along row y from left to right, with 0 for an empty cell.
        return Enumerable.Range(0, 4).Select(x => Game2048.GameField[x, y] == null ? 0 : Game2048.GameField[x, y].Num).ToArray();
    }

    static int Tiles()
    {
        return Game2048.GameField.Cast<Game2048Tile>().Count(t => t != null);
    }

    [Fact]
    public void Game2048_SwipesMoveAndMergeSpawnAndWinAtTheTarget()
    {
        Play("wait 1", "open Game2048", "wait 1");
        Assert.Equal(2, Tiles());
        Board(new[] { 2, 0, 2, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 4, 0, 0 }, new[] { 0, 0, 0, 0 });
        // Row 0's two 2s merge into a 4 at the left, the 4 in row 2 slides left, and one tile
        // spawns, giving 3 tiles; the score then reads 2.
        Play("swipe Left", "wait 1");
        Assert.Equal(4, Row(0)[0]);
        Assert.Equal(4, Row(2)[0]);
        Assert.Equal(3, Tiles());
        Assert.Equal("2", Get<Text>("Score2048").text);
        foreach (var direction in new[] { "Right", "Top", "Down" })
        {
            int before = Tiles();
            Play("swipe " + direction, "wait 1");
            // A merge removes one tile and a spawn adds one, so the count moves by at most one.
            Assert.InRange(Tiles(), before - 1, before + 1);
        }

        Board(new[] { 32, 32, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 2 });
        // Merging the two 32s wins, saves a best score of at least 10 and pays a reward over 100.
        var log = Play("swipe Right", "wait 1");
        Assert.Contains("Game2048Chart: Win", log);
        Assert.False(Events.Object("Game2048").activeSelf);
        Assert.True(PlayerPrefs.GetInt("64-bestScore", 0) >= 10);
        Assert.True(Var("Game2048Chart", "gameReward") > 100);
    }

    [Fact]
    public void Game2048_OneMergePerTilePerSwipe_AndASwipeThatChangesNothingSpawnsNothing_AndGivingUpMidMergeLeavesNoTileBehind()
    {
        Play("wait 1", "open Game2048", "wait 1");
        Board(new[] { 2, 2, 2, 2 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 });
        // Four 2s give 4, 4 and not 8, because a merged tile does not merge again in the same
        // swipe.
        Play("swipe Left", "wait 1");
        Assert.Equal(new[] { 4, 4 }, Row(0).Take(2));
        Assert.DoesNotContain(8, Row(0));

        Board(new[] { 2, 0, 0, 0 }, new[] { 4, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 });
        // Both tiles already sit at the left edge, so nothing moves and nothing spawns.
        Play("swipe Left", "wait 1");
        Assert.Equal(2, Tiles());

        Board(new[] { 2, 2, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 });
        // Giving up in the middle of a merge must leave only the new game's two tiles under
        // Field2048.
        Play("swipe Left", "click GiveUp2048", "open Game2048", "wait 1");
        Assert.Equal(2, Events.Object("Field2048").GetComponentsInChildren<Game2048Tile>().Length);
    }

    [Fact]
    public void Game2048_NoMovesLeftLoses_EvenWithTheTargetOnTheBoard()
    {
        Play("wait 1", "open Game2048", "wait 1");
        // Only (0, 0) is empty. After the swipe, the freed cell at the right end of row 0 lies
        // between 64 and 128, and nothing else on the board can merge, so the game is lost even
        // though 64 is on the board.
        Board(new[] { 0, 16, 32, 64 }, new[] { 8, 256, 512, 128 }, new[] { 16, 8, 16, 8 }, new[] { 8, 16, 8, 16 });
        var log = Play("swipe Left", "wait 3");
        Assert.Contains("Game2048Chart: Lose", log);
        Assert.DoesNotContain("Game2048Chart: Win", log);
    }

    [Fact]
    public void Game2048_TimeoutLosesAndPaysTheLosersReward()
    {
        Play("wait 1", "open Game2048");
        // The game ends between 127 and 129 seconds after opening, and the balance then equals the
        // reward plus 10.
        var log = Play("wait 127");
        Assert.DoesNotContain("Game2048Chart", log);
        log = Play("wait 2");
        Assert.Contains("Game2048Chart: Lose", log);
        Assert.DoesNotContain("Game2048Chart: Win", log);
        Assert.Equal(Var("Game2048Chart", "gameReward") + 10, Var("Main", "currentBalance"));
    }

    [Fact]
    public void Game2048_TileColourRunsBetweenItsColoursByValue()
    {
        Play("wait 1", "open Game2048", "wait 1");
        Board(new[] { 1024, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 });
        var tile = Game2048.GameField[0, 0];
        // Compared as text because Color's three-decimal ToString hides float error that exact
        // field equality would not. A 1024 tile sits halfway between its two colours.
        Assert.Equal(Color.Lerp(tile.StartColor, tile.TargetColor, 0.5f).ToString(), tile.Image.color.ToString());
    }

    // Sudoku

    static SudokuButton[] Cells()
    {
        // Sorted by Id, so the array index equals the Id, y * 9 + x.
        return Events.Object("SudokuField").GetComponentsInChildren<SudokuButton>().OrderBy(c => c.Id).ToArray();
    }

    static bool Valid(int[] grid, int id, int digit)
    {
        // For each i, checks the i-th cell of the row, the column and the 3 by 3 box, skipping the
        // cell itself. For id 40 (x 4, y 4) the box starts at (3, 3), and i 4 lands on the cell
        // itself.
        int x = id % 9, y = id / 9;
        for (int i = 0; i < 9; i++)
        {
            int bx = x / 3 * 3 + i % 3, by = y / 3 * 3 + i / 3;
            if ((i != x && grid[y * 9 + i] == digit) || (i != y && grid[i * 9 + x] == digit) || (by * 9 + bx != id && grid[by * 9 + bx] == digit))
                return false;
        }
        return true;
    }

    static bool Solve(int[] grid)
    {
        // Fills the first empty cell with each digit that fits, then recurses. A dead end puts 0
        // back so the caller's grid is unchanged, and success leaves the solution in grid.
        int id = System.Array.IndexOf(grid, 0);
        if (id < 0)
            return true;
        for (int d = 1; d <= 9; d++)
        {
            if (!Valid(grid, id, d))
                continue;
            grid[id] = d;
            if (Solve(grid))
                return true;
        }
        grid[id] = 0;
        return false;
    }

    [Fact]
    public void Sudoku_ValidBoardSelectionMarksAndLocksAndAFullBoardWins()
    {
        Play("wait 1", "open Sudoku", "wait 1");
        var cells = Cells();
        var grid = cells.Select(c => c.Num).ToArray();
        // Every row starts with exactly four open cells, and no given digit clashes with another.
        for (int y = 0; y < 9; y++)
            Assert.Equal(4, grid.Skip(y * 9).Take(9).Count(n => n == 0));
        for (int id = 0; id < 81; id++)
            Assert.True(grid[id] == 0 || Valid(grid, id, grid[id]));

        int open = System.Array.IndexOf(grid, 0);
        // Cells are clicked by a one-based number.
        Play("click Cell(Clone) " + (open + 1));
        var cell = cells[open];
        Assert.Equal(cell.selectedColor, cell.Bg.color);
        // The marks fall on the next cell to the right, wrapping within the row, and on the cell
        // below, wrapping to the top row. For open cell 8 these are cells 0 and 17.
        Assert.Equal(cell.markColor, cells[open / 9 * 9 + (open + 1) % 9].Bg.color);
        Assert.Equal(cell.markColor, cells[(open + 9) % 81].Bg.color);
        for (int d = 1; d <= 9; d++)
            Assert.Equal(Valid(grid, open, d), Get<Button>("Digit" + d).interactable);

        Assert.True(Solve(grid));
        Play("click Digit" + grid[open]);
        Assert.Equal(grid[open] + "", cell.Field.text);
        Play("click Digit" + grid[open]);
        Assert.Equal("", cell.Field.text);

        string log = "";
        for (int id = 0; id < 81; id++)
            if (cells[id].Num == 0)
                log += Play("click Cell(Clone) " + (id + 1), "click Digit" + grid[id]);
        log += Play("wait 1");
        Assert.Contains("SudokuChart: Win", log);
        Assert.False(Events.Object("Sudoku").activeSelf);
    }

    [Fact]
    public void Sudoku_ALockedDigitOrAGivenCellChangesNothing_TimeoutLoses()
    {
        Play("wait 1", "open Sudoku", "wait 1");
        var cells = Cells();
        int given = System.Array.FindIndex(cells, c => c.Static);
        Assert.Contains("cannot be pressed", Play("click Cell(Clone) " + (given + 1)));
        int open = System.Array.FindIndex(cells, c => !c.Static);
        // Picks a digit already in the open cell's row: the row's first cell, or its second when
        // the open cell is the first one, or else the row's first filled cell.
        int clash = cells[open / 9 * 9 + (open % 9 == 0 ? 1 : 0)].Num;
        if (clash == 0)
            clash = cells.Where(c => c.Id / 9 == open / 9 && c.Num > 0).First().Num;
        Play("click Cell(Clone) " + (open + 1));
        Assert.Contains("cannot be pressed", Play("click Digit" + clash));
        Assert.Equal(0, cells[open].Num);

        // The game is lost within about 302 seconds of opening.
        Assert.Contains("SudokuChart: Lose", Play("wait 301"));
    }

    // Tic-tac-toe

    static TicTacToeController TicTacToe { get { return Get<TicTacToeController>("TicTacToe"); } }

    static void Field(params Player[] field)
    {
        // Index 0 to 8 of the field is Square 1 to 9.
        field.CopyTo(TicTacToe.GameField, 0);
    }

    const Player N = Player.None, H = Player.Human, A = Player.AI;

    [Fact]
    public void TicTacToe_WinLoseDrawAndSurrenderAreCountedAndSaved()
    {
        Play("wait 1", "open TicTacToe", "wait 1");
        Field(H, H, N, A, A, N, N, N, N);
        // Square 3 completes the human's top row.
        var log = Play("click Square 3", "wait 2");
        Assert.Contains("TicTacToeChart: Win", log);
        Assert.Equal("1", Saved("TTTplayer"));

        Play("open TicTacToe", "wait 1");
        Field(A, A, N, H, H, N, N, N, N);
        // Square 9 leaves the AI's top row open, and the AI takes index 2 to win.
        log = Play("click Square 9", "wait 2");
        Assert.Contains("TicTacToeChart: Lose", log);
        Assert.Equal(A, TicTacToe.GameField[2]);
        Assert.Equal("1", Saved("TTTtsundere"));

        Play("open TicTacToe", "wait 1");
        Field(A, H, A, A, H, H, H, A, N);
        Assert.Contains("TicTacToeChart: Standoff", Play("click Square 9", "wait 2"));

        Play("open TicTacToe", "wait 1");
        Assert.Contains("TicTacToeChart: Surrendered", Play("click GiveUpTicTacToe"));
        // A surrender adds to TTTtsundere, making 2, and to TTTtotal, making 4.
        Assert.Equal("2", Saved("TTTtsundere"));
        Assert.Equal("4", Saved("TTTtotal"));
        Restart();
        Play("open TicTacToe");
        // The counts survive a restart, and the total shows 5, one more than the saved 4, once a
        // game is opened.
        Assert.Equal("1", Get<Text>("PlayerScore").text);
        Assert.Equal("2", Get<Text>("TsundereScore").text);
        Assert.Equal("5", Get<Text>("TotalScore").text);
    }

    [Fact]
    public void TicTacToe_ATakenCellChangesNothing_AndTheQuickWinBonusCountsInASecondGame()
    {
        Play("wait 1", "open TicTacToe", "wait 30");
        Field(H, H, N, A, A, N, N, N, N);
        // Square 1 is already the human's, so this click changes nothing.
        Play("click Square 1", "wait 1");
        Assert.Equal(H, TicTacToe.GameField[0]);
        Play("click Square 3", "wait 2");
        // A win after about 30 seconds pays 20, and a win about a second into the next game must
        // pay at least 27 more.
        Assert.Equal(20, Var("TicTacToeChart", "gameReward"));

        Play("open TicTacToe", "wait 1");
        Field(H, H, N, A, A, N, N, N, N);
        Play("click Square 3", "wait 2");
        Assert.True(Var("TicTacToeChart", "gameReward") >= 20 + 27);
    }
}

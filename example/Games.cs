// The mini-games' panels, each inactive until opened, with their flowcharts.
using Fungus;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    static void BuildGames(GameObject root)
    {
        Build2048(root);
        BuildSudoku(root);
        BuildTicTacToe(root);
        BuildMemory(root);
        BuildMath(root);
        BuildMagicSquare(root);
    }

    /// <summary>A game's flowchart: each ending pays "gameReward" through Change Balance.</summary>
    static Flowchart GameChart(string name, GameObject root)
    {
        var chart = Chart(name, root);
        foreach (var block in new[] { "Win", "Lose", "Standoff", "Surrendered" })
            Block(chart, block, Pay(chart, new IntegerData(chart, "gameReward")));
        Block(chart, "Error");
        return chart;
    }

    static void Build2048(GameObject root)
    {
        var panel = Obj("Game2048", root, false);
        var game = Add<Game2048Controller>(panel);
        game.GameFlowchart = GameChart("Game2048Chart", root);
        game.RelationsController = relations;
        game.swiper = Add<Swiper>(panel);
        game.Timer = Label("Timer2048", panel);
        game.Score = Label("Score2048", panel);
        game.BestScore = Label("BestScore2048", panel);
        game.Win = "Win";
        game.Lose = "Lose";
        game.Surrendered = "Surrendered";
        game.FieldContainer = (RectTransform)Obj("Field2048", panel, true, new Vector2(1000, 1000)).transform;

        var tileObject = Obj("Tile", prefabs, true, new Vector2(180, 180));
        var tile = Add<Game2048Tile>(tileObject);
        tile.RectTransform = (RectTransform)tileObject.transform;
        tile.Image = Add<Image>(tileObject);
        tile.Label = Label("TileNumber", tileObject);
        tile.StartColor = new Color(0.93f, 0.89f, 0.85f);
        tile.TargetColor = new Color(0.93f, 0.76f, 0.18f);
        game.TilePrefab = tile;
        Button("GiveUp2048", panel, () => game.Close(false));
    }

    static void BuildSudoku(GameObject root)
    {
        var panel = Obj("Sudoku", root, false);
        var game = Add<SudokuController>(panel);
        game.GameFlowchart = GameChart("SudokuChart", root);
        game.RelationsController = relations;
        game.GameField = (RectTransform)Obj("SudokuField", panel, true, new Vector2(990, 990)).transform;
        game.Timer = Label("SudokuTimer", panel);
        game.Win = "Win";
        game.Lose = "Lose";
        game.Surrendered = "Surrendered";
        game.NumButtons = new Button[9];
        for (int i = 0; i < 9; i++)
        {
            int digit = i + 1;
            game.NumButtons[i] = Button("Digit" + digit, panel, () => game.OnNumClick(digit));
        }

        var cellObject = Obj("Cell", prefabs, true, new Vector2(110, 110));
        var cell = Add<SudokuButton>(cellObject);
        cell.Bg = Add<Image>(cellObject);
        cell.Button = Add<Button>(cellObject);
        cell.Field = Label("CellDigit", cellObject);
        cell.normalColor = Color.white;
        cell.userColor = new Color(0.85f, 0.92f, 1f);
        cell.markColor = new Color(1f, 0.95f, 0.7f);
        cell.selectedColor = new Color(1f, 0.8f, 0.4f);
        game.SudokuButton = cell;
        Button("GiveUpSudoku", panel, () => game.Close(false));
    }

    static void BuildTicTacToe(GameObject root)
    {
        var panel = Obj("TicTacToe", root, false);
        var game = Add<TicTacToeController>(panel);
        game.GameFlowchart = GameChart("TicTacToeChart", root);
        game.RelationsController = relations;
        game.GameField = new Player[9];
        game.GameFieldImages = new Image[9];
        for (int i = 0; i < 9; i++)
        {
            int field = i;
            game.GameFieldImages[i] = Button("Square", panel, () => game.OnHumanTurn(field)).GetComponent<Image>();
        }
        game.Tic = Blank("tic");
        game.Tac = Blank("tac");
        game.PlayerScore = Label("PlayerScore", panel);
        game.TsundereScore = Label("TsundereScore", panel);
        game.TotalScore = Label("TotalScore", panel);
        game.Win = "Win";
        game.Lose = "Lose";
        game.Standoff = "Standoff";
        game.Error = "Error";
        game.Surrendered = "Surrendered";
        Button("GiveUpTicTacToe", panel, () => game.Close(false));
    }

    static void BuildMemory(GameObject root)
    {
        var panel = Obj("Memory", root, false);
        var game = Add<MemoryGameController>(panel);
        game.GameFlowchart = GameChart("MemoryChart", root);
        game.RelationsController = relations;
        game.Sprites = new Sprite[8];
        for (int i = 0; i < game.Sprites.Length; i++)
            game.Sprites[i] = Blank("picture" + (i + 1));
        game.GameField = new MemoryGameCard[12];
        for (int i = 0; i < game.GameField.Length; i++)
        {
            var button = Button("Card", panel, () => { });
            var card = Add<MemoryGameCard>(button.gameObject);
            card.Button = button;
            card.Background = button.GetComponent<Image>();
            card.Image = Add<Image>(Obj("Picture", button.gameObject));
            card.CardBack = Blank("card-back");
            card.CardWhite = Blank("card-white");
            game.GameField[i] = card;
        }
        game.Timer = Label("MemoryTimer", panel);
        game.Win = "Win";
        game.Lose = "Lose";
        game.Surrendered = "Surrendered";
        Button("GiveUpMemory", panel, () => game.Close(false));
    }

    static void BuildMath(GameObject root)
    {
        var panel = Obj("MathGame", root, false);
        var game = Add<MathGameController>(panel);
        game.GameFlowchart = GameChart("MathChart", root);
        game.RelationsController = relations;
        game.Timer = Label("MathTimer", panel);
        game.Task = Label("MathTask", panel);
        game.Score = Label("MathScore", panel);
        game.BestScore = Label("MathBestScore", panel);
        game.NumButtons = new Button[4];
        for (int i = 0; i < game.NumButtons.Length; i++)
        {
            int index = i;
            game.NumButtons[i] = Button("Answer", panel, () => game.OnNumClick(index));
            Label("AnswerText", game.NumButtons[i].gameObject);
        }
        game.Win = "Win";
        game.Lose = "Lose";
        game.Surrendered = "Surrendered";
        Button("GiveUpMath", panel, () => game.Close(false));
    }

    static void BuildMagicSquare(GameObject root)
    {
        var panel = Obj("MagicSquare", root, false);
        var game = Add<MagicSquareController>(panel);
        game.FocusFlowchart = Chart("Focus", root);
        game.CardsContainer = (RectTransform)Obj("FocusCards", panel, true, new Vector2(990, 1100)).transform;
        game.Symbols = "★ ☀ ☂ ☘ ♠ ♣ ♥ ♦ ♪ ☯";
        var cardObject = Obj("FocusCard", prefabs, true, new Vector2(90, 90));
        var card = Add<MagicSquareCard>(cardObject);
        card.Symbol = Label("FocusSymbol", cardObject);
        card.Number = Label("FocusNumber", cardObject);
        game.CardPrefab = card;
    }
}

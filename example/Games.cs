// The mini-games' panels, each inactive until opened, with their flowcharts.
using Fungus;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Every game reads the shared relations and prefabs fields, so this runs only after Build has
    /// created prefabs and BuildCore has set relations. The call order also sets the panels' order
    /// among root's children.
    /// </summary>
    static void BuildGames(GameObject root)
    {
        Build2048(root);
        BuildSudoku(root);
        BuildTicTacToe(root);
        BuildMemory(root);
        BuildMath(root);
        BuildMagicSquare(root);
        BuildMolot(root);
        BuildTier(root);
        BuildCleaning(root);
    }

    /// <summary>A game's flowchart: each ending pays "gameReward" through Change Balance.</summary>
    static Flowchart GameChart(string name, GameObject root)
    {
        // Pay adds a new ChangeBalance component on each call, so every ending block holds a
        // command of its own. All of them read the chart's "gameReward" integer through the
        // IntegerData.
        var chart = Chart(name, root);
        // These names must equal the strings given to each controller's Win, Lose, Standoff and
        // Surrendered fields below.
        foreach (var block in new[] { "Win", "Lose", "Standoff", "Surrendered" })
            Block(chart, block, Pay(chart, new IntegerData(chart, "gameReward")));
        // "Error" is left with no commands.
        Block(chart, "Error");
        return chart;
    }

    static void Build2048(GameObject root)
    {
        // The controller is added to an inactive panel, so every field set below is in place
        // before the component wakes on activation.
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
        // The cast works only because a size is passed, which makes Obj add a RectTransform.
        // Without a size it would throw InvalidCastException.
        game.FieldContainer = (RectTransform)Obj("Field2048", panel, true, new Vector2(1000, 1000)).transform;

        // The tile is built under the inactive Prefabs object, outside the scene root, so it stays
        // inactive when the scene is activated.
        var tileObject = Obj("Tile", prefabs, true, new Vector2(180, 180));
        var tile = Add<Game2048Tile>(tileObject);
        tile.RectTransform = (RectTransform)tileObject.transform;
        tile.Image = Add<Image>(tileObject);
        tile.Label = Label("TileNumber", tileObject);
        tile.StartColor = new Color(0.93f, 0.89f, 0.85f);
        tile.TargetColor = new Color(0.93f, 0.76f, 0.18f);
        game.TilePrefab = tile;
        // Giving up calls Close(false), the same call every game's give-up button makes.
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
            // The closure captures this fresh per-iteration copy. Capturing i, which the for loop
            // shares, would give every button the value after the loop ends. Digit3 calls
            // OnNumClick(3).
            int digit = i + 1;
            game.NumButtons[i] = Button("Digit" + digit, panel, () => game.OnNumClick(digit));
        }

        // Like the 2048 tile, the cell sits under Prefabs, sized 110 by 110, and has four state
        // colours.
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
        // GameField stays filled with default Player values.
        game.GameField = new Player[9];
        game.GameFieldImages = new Image[9];
        for (int i = 0; i < 9; i++)
        {
            // Field is captured per square. All nine squares are named "Square", so "click Square
            // 1" reaches field 0.
            int field = i;
            // The Image is the one that Button added to the same object.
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
        // The game gets eight picture sprites, named picture1 to picture8, for twelve cards.
        game.Sprites = new Sprite[8];
        for (int i = 0; i < game.Sprites.Length; i++)
            game.Sprites[i] = Blank("picture" + (i + 1));
        game.GameField = new MemoryGameCard[12];
        for (int i = 0; i < game.GameField.Length; i++)
        {
            // The listener is empty, so pressing a card does nothing through this call. Background
            // is the Image that Button added, and the picture is a separate child Image.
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
            // Each of the four Answer buttons gets a child AnswerText label that starts empty.
            // Index runs from 0 to 3.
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
        // This game uses a plain chart named "Focus" with no blocks and no reward. Unlike the
        // other games, it has no give-up button.
        game.FocusFlowchart = Chart("Focus", root);
        game.CardsContainer = (RectTransform)Obj("FocusCards", panel, true, new Vector2(990, 1100)).transform;
        game.Symbols = "★ ☀ ☂ ☘ ♠ ♣ ♥ ♦ ♪ ☯";
        var cardObject = Obj("FocusCard", prefabs, true, new Vector2(90, 90));
        var card = Add<MagicSquareCard>(cardObject);
        card.Symbol = Label("FocusSymbol", cardObject);
        card.Number = Label("FocusNumber", cardObject);
        game.CardPrefab = card;
    }

    static Command Close(Flowchart chart, GameObject panel)
    {
        // Only the target is set, and every other field of the command keeps its default.
        return Cmd<SetActive>(chart, c => c.targetGameObject = panel);
    }

    static void BuildMolot(GameObject root)
    {
        var panel = Obj("Molot", root, false);
        var game = Add<MolotController>(panel);
        // Only VictoryMolot carries a command. DefeatSound and FailMolot are empty.
        game.CinemaFlowchart = Chart("Cinema", root);
        Block(game.CinemaFlowchart, "DefeatSound");
        Block(game.CinemaFlowchart, "FailMolot");
        Block(game.CinemaFlowchart, "VictoryMolot", Close(game.CinemaFlowchart, panel));
        // All four seats are named "BoySeat" with a "Boy" button, so scripts tell them apart by
        // index.
        game.boys = new BoyController[4];
        for (int i = 0; i < game.boys.Length; i++)
        {
            var boyObject = Obj("BoySeat", panel);
            var boy = Add<BoyController>(boyObject);
            boy.Animator = Add<Animator>(boyObject);
            boy.Head = Add<CapsuleCollider2D>(Obj("Head", boyObject));
            // The head collider starts off, and BoyClip switches it from then on.
            boy.Head.enabled = false;
            Add<BoyClip>(boyObject).Boy = boy;
            // boy is a fresh variable in each iteration, so each button passes its own boy.
            Button("Boy", boyObject, () => game.OnClickBoy(boy));
            game.boys[i] = boy;
        }
    }

    static void BuildTier(GameObject root)
    {
        var panel = Obj("Tier", root, false);
        var game = Add<TierController>(panel);
        // All four Park blocks are left empty.
        game.ParkFlowchart = Chart("Park", root);
        foreach (var block in new[] { "ShotSound", "DefeatSound", "TireWin", "TireFail" })
            Block(game.ParkFlowchart, block);
        game.AimContainer = Obj("AimContainer", panel);
        game.Aim = Obj("Aim", game.AimContainer);
        Add<SpriteRenderer>(game.Aim).sprite = Blank("aim");
        game.AimPointsContainer = Obj("AimPoints", panel);
        // The same three points place the aim points and the targets, so Target2 sits at (1, 0.5),
        // exactly on the second AimPoint.
        var points = new[] { new Vector3(-1, 0.5f), new Vector3(1, 0.5f), new Vector3(0, -0.8f) };
        foreach (var point in points)
            Obj("AimPoint", game.AimPointsContainer).transform.localPosition = point;
        // Twelve Bullet objects are created, each carrying an Image.
        game.Bullets = new GameObject[12];
        for (int i = 0; i < game.Bullets.Length; i++)
            game.Bullets[i] = Add<Image>(Obj("Bullet", panel)).gameObject;
        // The array length follows the number of points, so adding a point adds a target.
        game.Targets = new Animator[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            var target = Sprite("Target" + (i + 1), panel);
            target.tag = "Target";
            target.transform.localPosition = points[i];
            Add<CapsuleCollider2D>(target.gameObject);
            game.Targets[i] = Add<Animator>(target.gameObject);
        }
        Button("Fire", panel, game.Fire);
    }

    static void BuildCleaning(GameObject root)
    {
        var panel = Obj("Cleaning", root, false);
        var game = Add<CleaningController>(panel);
        game.CafeFlowchart = Chart("Cafe", root);
        Block(game.CafeFlowchart, "CompleteCleaning", Close(game.CafeFlowchart, panel));
        Block(game.CafeFlowchart, "EndCleaning");
        game.Levels = new CleaningLevel[2];
        for (int l = 0; l < game.Levels.Length; l++)
        {
            var level = Add<CleaningLevel>(Obj("Level" + (l + 1), panel));
            level.Markers = new Collider2D[3];
            for (int m = 0; m < level.Markers.Length; m++)
            {
                var marker = Sprite("L" + (l + 1) + "Marker" + (m + 1), level.gameObject);
                marker.tag = "Target";
                // x is m*4-4, giving -4, 0 and 4. y is l*4-2, giving -2 for Level1 and 2 for
                // Level2. So L2Marker3 sits at (4, 2).
                marker.transform.localPosition = new Vector3(m * 4 - 4, l * 4 - 2);
                level.Markers[m] = Add<CapsuleCollider2D>(marker.gameObject);
            }
            game.Levels[l] = level;
        }
        var napkinRenderer = Sprite("Napkin", panel);
        // The napkin starts at y = -10, below both rows of markers, and has a collider of its own.
        napkinRenderer.transform.localPosition = new Vector3(0, -10);
        var napkin = Add<Napkin>(napkinRenderer.gameObject);
        Add<CapsuleCollider2D>(napkin.gameObject);
        napkin.Controller = game;
        napkin.Arrows = Sprite("Arrows", panel).gameObject;
        // Pressing TakeNapkin calls the napkin's StartDrag.
        Button("TakeNapkin", panel, napkin.StartDrag);
    }
}

/// <summary>
/// Stands in for the boy's animation clip: while "Showed" is true the head is up, and its collider on.
/// </summary>
public class BoyClip : MonoBehaviour
{
    public BoyController Boy;

    void Update()
    {
        // Runs every frame, so the collider follows the Animator's "Showed" bool within one frame.
        // Boy must be set before the first Update, or this throws NullReferenceException. It is
        // set right after AddComponent, while the panel is still inactive.
        Boy.Head.enabled = Boy.Animator.GetBool("Showed");
    }
}

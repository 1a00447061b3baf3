// The scene as Unity would load it: built under an inactive root, so every field is set before
// Awake, then activated. Plain values stand where the real scene's are unknown.
using System.Collections.Generic;
using System.Reflection;
using Fungus;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Prefabs has no parent and stays inactive, so templates built under it never wake when root
    /// is activated.
    /// </summary>
    static GameObject prefabs;
    /// <summary>
    /// These five fields are set in BuildCore and read by every later builder, so BuildCore must
    /// run first.
    /// </summary>
    static GameController game;
    static GUIController gui;
    static RelationLevelController relations;
    static SocialController social;
    static Flowchart main;

    /// <summary>Drops any scene there was and loads this one.</summary>
    public static void Build()
    {
        // Runs before any new object is created.
        Engine.Reset();
        var root = new GameObject("Scene");
        // Root stays inactive until the last line, so components across all builders have their
        // fields set before they wake.
        root.SetActive(false);
        prefabs = Obj("Prefabs", null, false);
        var camera = Add<Camera>(Obj("Main Camera", root));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        // The order matters: BuildShop needs game, gui and social, BuildGames needs relations, and
        // BuildHelpers needs main, Canvas and Park.
        BuildCore(root);
        BuildShop(root);
        BuildGames(root);
        BuildHelpers(root, camera);
        root.SetActive(true);
    }

    static void BuildCore(GameObject root)
    {
        main = Chart("Main", root);
        var start = Chart("Start", root);
        var guiChart = Chart("GUI", root);
        Block(main, "Start");
        Block(guiChart, "ByButton");
        Block(guiChart, "UpdateRelationsLevel");
        // The GUI chart's blocks exist, but the chart's object starts inactive.
        guiChart.gameObject.SetActive(false);

        game = Add<GameController>(Obj("GameController", root));
        gui = Add<GUIController>(Obj("GUIController", root));
        relations = Add<RelationLevelController>(Obj("RelationLevelController", root));
        social = Add<SocialController>(Obj("SocialController", root));

        game.mainFlowchart = main;
        game.startFlowchart = start;
        game.controllerGUI = gui;

        // The Canvas gets a 1080 by 1920 RectTransform.
        var canvas = Obj("Canvas", root, true, new Vector2(1080, 1920));
        // Coin is a template under Prefabs. MoneyText's rect cast works because a size is given.
        var coin = Obj("Coin", prefabs, true, new Vector2(200, 80));
        var money = Add<MoneyText>(coin);
        money.rect = (RectTransform)coin.transform;
        money.field = Add<Text>(coin);
        money.field.fontSize = 60;
        money.outline = Add<Outline>(coin);
        money.greenColor = new Color(0, 1, 0);
        money.redColor = new Color(1, 0, 0);

        gui.GameController = game;
        gui.RelationLevelController = relations;
        gui.FlowchartGUI = guiChart;
        gui.MoneyParent = (RectTransform)Obj("Coins", canvas, true, new Vector2(1080, 1920)).transform;
        gui.MoneySpawner = Obj("CoinSpawner", root);
        gui.MoneyPrefab = money;
        gui.RelationsLevel = Add<Image>(Obj("RelationBar", canvas));
        gui.RelationsLevelText = Label("RelationLevel", canvas);
        gui.BalanceText = Label("Balance", canvas);
        gui.SoundLevels = new[] { Blank("sound-off"), Blank("sound-half"), Blank("sound-on") };
        // The Sound button's own Image is what shows the current sound level. The method name is
        // used as it stands.
        gui.SoundImage = Button("Sound", canvas, () => gui.OnChagneVolune()).GetComponent<Image>();
        gui.NewContentWindow = Obj("NewContent", canvas, false);
        Button("CloseNewContent", gui.NewContentWindow, () => gui.NewContentWindow.SetActive(false));

        relations.GameController = game;
        relations.GUIController = gui;
        relations.MainFlowchart = main;
        relations.RelationLevels = new List<RelationLevel>();
        // This gives five levels starting at 0, 50, 150, 400 and 1000, each with comment "level
        // from N".
        foreach (var range in new[] { 0, 50, 150, 400, 1000 })
            relations.RelationLevels.Add(new RelationLevel { Range = range, Comment = "level from " + range });

        social.GameController = game;
        social.RelationController = relations;
        social.RewardedButton = Button("Rewarded", canvas, () => social.OnRewardClick());
        // While this is false, "click Rewarded" only prints that it cannot be pressed.
        social.RewardedButton.interactable = false;
        social.BannerAndroid = "banner";
        social.InterstitialAndroid = "interstitial";
        social.RewardedAndroid = "rewarded";

        // Blocks that the story would run, each pressed from a button of its own.
        Run("Earn60", main, canvas, Pay(main, new IntegerData(60)));
        Run("Spend3", main, canvas, Pay(main, new IntegerData(-3)));
        Run("ShowBanner", main, canvas, Cmd<ShowBanner>(main, c => c.SocialController = social));
        Run("HideBanner", main, canvas, Cmd<HideBanner>(main, c => c.SocialController = social));
        Run("Interstitial", main, canvas, Cmd<ShowInterstetial>(main, c => c.SocialController = social));
    }

    static void BuildShop(GameObject root)
    {
        var girl = Obj("Girl", root);
        var clothes = Add<ClothesController>(girl);
        // Each Part call indexes items, prices and ranges together, so the arrays must be the same
        // length. For example, Costume's "school" costs 70 with relation range 1. Accessories has
        // an empty default string.
        clothes.avatarParts = new List<ClothesType>
        {
            Part(girl, "Background", "room|", new[] { "room", "beach", "club" }, new[] { 0, 40, 80 }, new[] { 0, 0, 2 }),
            Part(girl, "Hair", "short|", new[] { "short", "long", "braids" }, new[] { 0, 30, 60 }, new[] { 0, 0, 1 }),
            Part(girl, "Accessories", "", new[] { "glasses", "bow", "earrings" }, new[] { 20, 20, 30 }, new[] { 0, 0, 0 }),
            Part(girl, "Costume", "casual|", new[] { "casual", "dress", "school", "swimsuit" }, new[] { 0, 50, 70, 90 }, new[] { 0, 0, 1, 3 }),
        };
        // Indexes 1 and 2 are Hair and Accessories only because of the list order above.
        // Reordering the Part calls changes which part these lines set.
        var hair = clothes.avatarParts[1];
        clothes.avatarParts[2].Multiselect = true;
        hair.Colorize = true;
        hair.Colors = new List<Color> { Color.white, new Color(0.55f, 0.27f, 0.07f), new Color(0.9f, 0.8f, 0.2f) };
        // Hair alone gets a default colour. Part gives every other part string.Empty.
        hair.DefaultColor = ClothesType.colorToString(Color.white);
        hair.BaseItems = new[] { Sprite("HairBase", hair.gameObject).gameObject };

        var clothesChart = Chart("Clothes", root);
        Block(clothesChart, "Reaction");

        var preview = Obj("Preview", prefabs, false);
        var button = Add<PreviewButton>(preview);
        button.Image = Add<Image>(preview);
        button.Button = Add<Button>(preview);
        // The label reads "new" and starts hidden.
        button.NovaLabel = Label("New", preview, "new");
        button.NovaLabel.gameObject.SetActive(false);

        var panel = Obj("Shop", root, false);
        var shop = Add<ShopController>(panel);
        shop.GameController = game;
        shop.RelationsController = relations;
        shop.GUIController = gui;
        shop.SocialController = social;
        shop.ClothesController = clothes;
        // The item container is 980 wide with zero height.
        shop.ButtonsContainer = (RectTransform)Obj("ShopItems", panel, true, new Vector2(980, 0)).transform;
        shop.PreviewPrefab = button;
        shop.HairPart = hair;
        shop.ClothesFlowchart = clothesChart;
        // foreach gives each iteration its own tab, so each button selects its own tab.
        // HideByButton is added second, so it runs after SelectTab.
        foreach (var tab in new[] { "Background", "Hair", "Accessories", "Costume", "HairColor" })
            Button("Tab" + tab, panel, () => shop.SelectTab(tab)).onClick.AddListener(gui.HideByButton);
        Button("CloseShop", panel, shop.CloseShop);
        // The Buy button is handed to gui, then hidden.
        gui.ByButton = Button("Buy", panel, shop.ByItem);
        gui.ByButton.gameObject.SetActive(false);

        var avatar = Add<AvatarPart>(Obj("AvatarPart", root));
        avatar.Id = "Makeup";
        avatar.DefaultItems = "natural|";
    }

    /// <summary>
    /// Every item gets two child sprites, named for example "dress" and "dress-back", plus a blank
    /// preview sprite named "dress-preview".
    /// </summary>
    static ClothesType Part(GameObject girl, string id, string defaults, string[] items, int[] prices, int[] ranges)
    {
        var part = Add<ClothesType>(Obj(id, girl));
        part.Id = id;
        part.DefaultItems = defaults;
        part.DefaultColor = string.Empty;
        part.Items = new List<ClothesItem>();
        for (int i = 0; i < items.Length; i++)
        {
            var item = new ClothesItem { Id = items[i], Price = prices[i], RelationRange = ranges[i], Preview = Blank(items[i] + "-preview") };
            item.Object0 = Sprite(items[i], part.gameObject).gameObject;
            item.Object1 = Sprite(items[i] + "-back", part.gameObject).gameObject;
            part.Items.Add(item);
        }
        return part;
    }

    // Builders of the scene's plain parts.

    static GameObject Obj(string name, GameObject parent, bool active = true, Vector2? size = null)
    {
        // Adding a RectTransform when a size is given is what makes the RectTransform casts
        // elsewhere valid.
        var go = new GameObject(name);
        if (size != null)
            go.AddComponent<RectTransform>().sizeDelta = size.Value;
        go.SetActive(active);
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        return go;
    }

    static T Add<T>(GameObject go) where T : Component, new()
    {
        return go.AddComponent<T>();
    }

    static Sprite Blank(string name)
    {
        // The sprite has a name only and no texture, so Events.Name prints that name.
        return new Sprite { name = name };
    }

    static Text Label(string name, GameObject parent, string text = "")
    {
        var label = Add<Text>(Obj(name, parent));
        label.text = text;
        return label;
    }

    static SpriteRenderer Sprite(string name, GameObject parent)
    {
        var sr = Add<SpriteRenderer>(Obj(name, parent));
        // The renderer's sprite has the same name as its object, so Show prints, for example,
        // "Lamp: sprite Lamp".
        sr.sprite = Blank(name);
        return sr;
    }

    static Button Button(string name, GameObject parent, UnityAction onClick)
    {
        var go = Obj(name, parent);
        // The Image is added before the Button on the same object. This is the Image that the
        // callers read back with GetComponent<Image>.
        Add<Image>(go);
        var button = Add<Button>(go);
        button.onClick.AddListener(onClick);
        return button;
    }

    static Flowchart Chart(string name, GameObject parent)
    {
        return Add<Flowchart>(Obj(name, parent));
    }

    static Block Block(Flowchart chart, string name, params Command[] commands)
    {
        // Blocks, like commands, are components on the chart's own object, so one chart object
        // holds many of them.
        var block = Add<Block>(chart.gameObject);
        block.BlockName = name;
        block.CommandList.AddRange(commands);
        return block;
    }

    /// <summary>A block and the button that runs it, named alike.</summary>
    static void Run(string name, Flowchart chart, GameObject parent, params Command[] commands)
    {
        Block(chart, name, commands);
        // The block is looked up by name when the button is clicked, not when it is built.
        Button(name, parent, () => chart.ExecuteBlock(name));
    }

    static T Cmd<T>(Flowchart chart, System.Action<T> set) where T : Command, new()
    {
        // set runs right after AddComponent. On an inactive object it runs before the command
        // wakes.
        var command = Add<T>(chart.gameObject);
        set(command);
        return command;
    }

    static ChangeBalance Pay(Flowchart chart, IntegerData value)
    {
        return Cmd<ChangeBalance>(chart, c =>
        {
            // This reads game, so Pay works only after BuildCore has assigned game.
            c.gameController = game;
            Set(c, "value", value);
        });
    }

    /// <summary>Sets a serialized field that the script keeps protected, as the scene file does.</summary>
    static void Set(object target, string field, object value)
    {
        // Finds public and non-public instance fields on the runtime type. Private fields declared
        // in a base class are not found, and a missing name makes SetValue throw
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}

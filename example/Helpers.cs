// The Fungus commands' blocks, Copier, the scene helpers, the screenshoter and the clothes tester.
using Fungus;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Needs the Canvas from BuildCore, main, and the "Park" chart from BuildTier. Without Park,
    /// GetComponent on a null result throws NullReferenceException, which is why Build calls this
    /// last.
    /// </summary>
    static void BuildHelpers(GameObject root, Camera camera)
    {
        var canvas = Engine.Find("Canvas");
        var commands = Chart("Commands", root);
        var stage = Obj("Stage", root);
        // Stage is offset, so the Puppet's local and world positions differ: a local point of (1,
        // 2) and a world point of (1, 2) name different places.
        stage.transform.localPosition = new Vector3(10, 0);
        var puppet = Sprite("Puppet", stage);
        var mark = Obj("Mark", root);
        mark.transform.localPosition = new Vector3(-3, 4);
        // Each Run call adds a block and a same-named button on the Canvas. "click PositionToMark"
        // runs that block.
        Run("PositionToMark", commands, canvas, Position(commands, puppet.transform, mark.transform, new Vector3(), false));
        Run("PositionToPoint", commands, canvas, Position(commands, puppet.transform, null, new Vector3(1, 2), false));
        Run("PositionToLocalPoint", commands, canvas, Position(commands, puppet.transform, null, new Vector3(1, 2), true));
        // This block is given no target transform, only a mark.
        Run("PositionNothing", commands, canvas, Position(commands, null, mark.transform, new Vector3(), false));
        Run("SetCameraSize", commands, canvas, Cmd<SetCameraSize>(commands, c => { c.targetCamera = camera; c.newSize = 20; }));
        // The Poster Image and the Lamp renderer are what the SetImage and SetSprite blocks
        // change. Their starting sprites differ from the ones the commands assign.
        var poster = Add<Image>(Obj("Poster", canvas));
        Run("SetImage", commands, canvas, Cmd<SetImage>(commands, c => { c.uiImage = poster; c.newSprite = Blank("poster"); }));
        var lamp = Sprite("Lamp", root);
        Run("SetSprite", commands, canvas, Cmd<SetSprite>(commands, c => { c.spriteRenderer = lamp; c.newSprite = Blank("lamp-on"); }));
        var localization = Add<Localization>(Obj("Localization", root));
        Run("SetLocalization", commands, canvas, Cmd<SetLocalization>(commands, c => c.localization = localization));

        // The Copier is given main as Original and Park as Target, with one string name and one
        // integer name.
        var copier = Add<Copier>(Obj("Copier", root));
        copier.Original = main;
        copier.Target = Engine.Find("Park").GetComponent<Flowchart>();
        copier.StringVars = new[] { "playerName" };
        copier.IntVars = new[] { "relationLevel" };

        var changer = Add<AutoChanger>(Obj("Changer", root));
        changer.sr = Sprite("Billboard", changer.gameObject);
        changer.images = new[] { Blank("ad-1"), Blank("ad-2"), Blank("ad-3") };
        changer.d = 1;
        var flicker = Add<Flicker>(Obj("FlickerLight", canvas));
        flicker.Image = Add<Image>(flicker.gameObject);
        flicker.Colors = new[] { new Color(1, 0, 0), new Color(0, 0, 1) };
        var flickerSprite = Add<FlickerSprite>(Obj("FlickerSign", root));
        flickerSprite.Sprite = Sprite("Sign", flickerSprite.gameObject);
        flickerSprite.Colors = new[] { new Color(1, 1, 0), new Color(0, 1, 0) };
        var mover = Add<MoveBetweenTwoPoints>(Sprite("Bird", root).gameObject);
        mover.Point1 = new Vector3(-5, 8);
        mover.Point2 = new Vector3(5, 8);
        mover.moveTime = 2;
        Add<Stalker>(Sprite("Cursor", root).gameObject);
        var draggable = Sprite("Cat", root);
        Add<CapsuleCollider2D>(draggable.gameObject);
        Add<DragAndDrop>(draggable.gameObject);

        // The slider is given a range of 10 to 50, and the slider and its handle each get an
        // Image.
        var zoom = Add<SliderController>(Obj("Zoom", canvas));
        zoom.mainSlider = Add<Slider>(Obj("ZoomSlider", zoom.gameObject));
        zoom.mainSlider.minValue = 10;
        zoom.mainSlider.maxValue = 50;
        zoom.mainCamera = camera;
        zoom.images = new[] { Add<Image>(zoom.mainSlider.gameObject), Add<Image>(Obj("ZoomHandle", zoom.gameObject)) };
        // The slider is shown only through the ShowZoom button.
        Button("ShowZoom", canvas, zoom.ShowSlider);
        Add<Screenshoter>(Obj("Screenshoter", root));

        BuildClothesTester(root);
    }

    /// <summary>
    /// Every field goes through Set, so each name must match a field of PositionTo exactly. A wrong
    /// name makes GetField return null, and SetValue then throws.
    /// </summary>
    static PositionTo Position(Flowchart chart, Transform target, Transform to, Vector3 point, bool local)
    {
        return Cmd<PositionTo>(chart, c =>
        {
            // TransformData wraps whatever transform is passed, null included.
            Set(c, "_targetTransform", new TransformData(target));
            Set(c, "_toTransform", new TransformData(to));
            Set(c, "_toPosition", new Vector3Data(point));
            Set(c, "isLocal", local);
        });
    }

    static void BuildClothesTester(GameObject root)
    {
        var panel = Obj("ClothesTester", root, false);
        var tester = Add<ClothesTester>(panel);
        tester.Status = Label("TesterStatus", panel);
        var character = Obj("TesterCharacter", panel);
        tester.Character = Add<Animator>(character);
        // The character has twelve body-part sprites and MaxAnimations of 3.
        tester.MaxAnimations = 3;
        tester.Body = Sprite("Body", character);
        tester.Breast = Sprite("Breast", character);
        tester.Neck = Sprite("Neck", character);
        tester.Left_shoulder = Sprite("Left_shoulder", character);
        tester.Left_arm = Sprite("Left_arm", character);
        tester.Left_hand = Sprite("Left_hand", character);
        tester.Left_leg = Sprite("Left_leg", character);
        tester.Right_shoulder = Sprite("Right_shoulder", character);
        tester.Right_arm = Sprite("Right_arm", character);
        tester.Right_hand = Sprite("Right_hand", character);
        tester.Right_leg = Sprite("Right_leg", character);
        tester.Back = Sprite("Back", character);
        // Next and Previous step the animation by +1 and -1 through the same method.
        Button("UpdateClothes", panel, tester.UpdateClothes);
        Button("NextAnimation", panel, () => tester.ChangeAnimation(1));
        Button("PreviousAnimation", panel, () => tester.ChangeAnimation(-1));
        Button("Tap", panel, tester.Tap);
        Button("Tentacles", panel, tester.Tentaklies);
        Button("StopAnimation", panel, tester.StopAnimation);
        Button("PlayAnimation", panel, tester.PlayAnimation);
    }
}

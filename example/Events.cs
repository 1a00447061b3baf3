// The host events of README.md "The example": wait, open, close, click, swipe, key, mouse, send, show.
using System;
using System.Globalization;
using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads a script of event lines, one verb followed by its words, and replays each line against the
/// Engine as input to the loaded scene.
/// </summary>
public static class Events
{
    /// <summary>
    /// Lines run strictly in order, and each line finishes its own frame steps before the next one
    /// starts, so a later line sees every change an earlier one made. An exception on any line
    /// stops the lines after it.
    /// </summary>
    public static void Do(params string[] lines)
    {
        foreach (var line in lines)
            Do(line);
    }

    static void Do(string line)
    {
        // RemoveEmptyEntries lets words be separated by any number of spaces. For example, "click
        // Card 3" gives w = {"click", "Card", "3"}. A verb with too few words throws
        // IndexOutOfRangeException at w[1] or w[2].
        var w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // A blank line, or one whose first word starts with "#", is a comment and does nothing.
        if (w.Length == 0 || w[0].StartsWith("#"))
            return;
        switch (w[0])
        {
            case "wait":
                // Number parses the words, so "wait 0.5" passes 0.5f whatever the machine's locale
                // is.
                Engine.Run(Number(w[1]));
                break;
            case "open":
            case "close":
                // One case serves both verbs: "open" activates the object and "close" deactivates
                // it. Object throws on an unknown name before anything changes.
                Object(w[1]).SetActive(w[0] == "open");
                break;
            case "click":
                // Without a count the first match is pressed. "click Square 5" presses the fifth
                // active Square.
                Click(w[1], w.Length > 2 ? int.Parse(w[2]) : 1);
                break;
            case "swipe":
                // Enum.Parse here is case-sensitive, so the word must match a Direction member
                // exactly, for example "Left". Any other word throws ArgumentException.
                Swipe((Direction)Enum.Parse(typeof(Direction), w[1]));
                break;
            case "key":
                // One frame runs straight after the key is set, so the press is followed by a
                // frame before the next line.
                Input.SetKeyDown(w[1]);
                Engine.Frame();
                break;
            case "mouse":
                // Only the position changes here and no frame runs. z is always 0.
                Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0);
                break;
            case "send":
                // The message gets no argument when there are three words. A fourth word of "true"
                // or "false" becomes a bool. Any other fourth word names an object, and that
                // object's Collider2D is sent, which is null if it has none.
                Object(w[1]).SendMessage(w[2], w.Length < 4 ? null : w[3] == "true" || w[3] == "false" ? (object)(w[3] == "true") : Object(w[3]).GetComponent<Collider2D>());
                break;
            case "show":
                // With no name, Show gets null.
                Show(w.Length > 1 ? Object(w[1]) : null);
                break;
            default:
                // The whole line goes into the message, so a misspelt verb is easy to find.
                throw new ArgumentException("unknown event: " + line);
        }
        // A player's action takes a frame, so what it destroyed is gone before the next one.
        if (w[0] == "open" || w[0] == "close" || w[0] == "click" || w[0] == "send")
            Engine.Frame();
    }

    /// <summary>
    /// The parse uses the invariant culture, so the decimal separator is always a dot.
    /// </summary>
    static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Throws instead of returning null, so a wrong name fails with that name rather than as a
    /// NullReferenceException later.
    /// </summary>
    public static GameObject Object(string name)
    {
        var go = Engine.Find(name);
        if (go == null)
            throw new ArgumentException("no object named " + name);
        return go;
    }

    /// <summary>Presses the n-th active button of that name, if it is pressable, as a player would.</summary>
    static void Click(string name, int n)
    {
        // Only active objects with a Button count, in the order Engine.Objects gives, so n counts
        // among those alone.
        var buttons = Engine.Objects().Where(o => o.name == name && o.activeInHierarchy && o.GetComponent<Button>() != null).ToList();
        // n is 1-based. If n is 0 or below, this check passes and buttons[n - 1] throws
        // ArgumentOutOfRangeException.
        if (buttons.Count < n)
            throw new ArgumentException("no active button " + name + " " + n);
        var button = buttons[n - 1].GetComponent<Button>();
        // A button that is found but cannot be pressed only reports this on the console. The line
        // still succeeds, and its frame still runs.
        if (button.interactable && button.enabled)
            button.onClick.Invoke();
        else
            Console.WriteLine(name + " cannot be pressed");
    }

    /// <summary>A touch drawn from the screen centre a quarter screen that way.</summary>
    static void Swipe(Direction direction)
    {
        // On a 1080x1920 screen the centre is (540, 960). Left ends at (270, 960) and Top ends at
        // (540, 1440). A Direction not tested here ends at the centre.
        var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        var end = centre;
        if (direction == Direction.Left) end.x -= Screen.width / 4f;
        if (direction == Direction.Right) end.x += Screen.width / 4f;
        if (direction == Direction.Top) end.y += Screen.height / 4f;
        if (direction == Direction.Down) end.y -= Screen.height / 4f;
        // The touch has only a Began phase and an Ended phase, each followed by a frame, with no
        // Moved phase in between.
        Input.SetTouch(new Touch { phase = TouchPhase.Began, position = centre });
        Engine.Frame();
        Input.SetTouch(new Touch { phase = TouchPhase.Ended, position = end });
        Engine.Frame();
    }

    static void Show(GameObject under)
    {
        // The first pass prints components of active objects only. The second pass prints
        // flowcharts from all objects, inactive ones included.
        var objects = Engine.Objects(under);
        foreach (var o in objects.Where(o => o.activeInHierarchy))
        {
            foreach (var c in o.GetComponents<Component>())
            {
                // The else-if chain gives each component at most one line, and types not listed
                // here are skipped. A Button's own Image is a separate component, so it is printed
                // on a line of its own.
                if (c is Text)
                    Console.WriteLine(o.name + ": text \"" + ((Text)c).text + "\" " + ((Text)c).color);
                else if (c is Image)
                    Console.WriteLine(o.name + ": image " + Name(((Image)c).sprite) + " " + ((Image)c).color + " fill " + Format(((Image)c).fillAmount));
                else if (c is SpriteRenderer)
                    Console.WriteLine(o.name + ": sprite " + Name(((SpriteRenderer)c).sprite) + " " + ((SpriteRenderer)c).color + " at " + o.transform.position);
                else if (c is Camera)
                    Console.WriteLine(o.name + ": camera size " + Format(((Camera)c).orthographicSize) + " at " + o.transform.position);
                else if (c is Animator)
                    Console.WriteLine(o.name + ": animator " + string.Join(", ", ((Animator)c).Parameters.Select(p => p.Key + "=" + p.Value)));
                else if (c is Button)
                    Console.WriteLine(o.name + ": button " + (((Button)c).interactable ? "pressable" : "not pressable"));
            }
        }
        foreach (var o in objects)
        {
            foreach (var f in o.GetComponents<Flowchart>())
            {
                // Integer variables come first, then string variables in quotes. For example:
                // flowchart Main: relationLevel=0, playerName="".
                var vars = f.IntegerVariables.Select(v => v.Key + "=" + v.Value).Concat(f.StringVariables.Select(v => v.Key + "=\"" + v.Value + "\""));
                Console.WriteLine("flowchart " + f.name + ": " + string.Join(", ", vars));
            }
        }
    }

    static string Name(UnityEngine.Object o)
    {
        // A sprite with a texture prints its rect size instead of its name. The scene's blank
        // sprites have no texture, so they print their names.
        var sprite = o as Sprite;
        if (sprite != null && sprite.texture != null)
            return "loaded " + sprite.rect.width + "x" + sprite.rect.height;
        return o == null ? "none" : o.name;
    }

    /// <summary>
    /// Prints up to three decimals and drops trailing zeros: 1f gives "1", 0.5f gives "0.5",
    /// 0.12345f gives "0.123".
    /// </summary>
    static string Format(float f)
    {
        return f.ToString("0.###", CultureInfo.InvariantCulture);
    }
}

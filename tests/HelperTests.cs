/*
 * Checks the helper pieces: Fungus commands, language choice, the variable copier, scene effects,
 * the screenshot key, the clothes tester and Util.Evaluate. Positions are compared as ToString
 * output, so only the printed precision matters. Language mirrors the expected mapping from
 * two-letter culture codes to table names, and Png writes minimal image files that carry only size
 * fields for the clothes tester to report.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HelperTests : GameTest
{
    [Fact]
    public void FungusCommandsRunFromTheirBlocks()
    {
        Play("wait 1");
        Assert.Contains("Commands: PositionToMark", Play("click PositionToMark"));
        Assert.Equal(new Vector3(-3, 4).ToString(), Events.Object("Puppet").transform.position.ToString());
        Play("click PositionToPoint");
        Assert.Equal(new Vector3(1, 2).ToString(), Events.Object("Puppet").transform.position.ToString());
        Play("click PositionToLocalPoint");
        // Moving to the local point gives 11, 2, while moving to the point gave 1, 2.
        Assert.Equal(new Vector3(11, 2).ToString(), Events.Object("Puppet").transform.position.ToString());
        Play("click SetCameraSize");
        Assert.Equal(20, Camera.main.orthographicSize);
        Play("click SetImage", "click SetSprite");
        Assert.Equal("poster", Get<Image>("Poster").sprite.name);
        Assert.Equal("lamp-on", Get<SpriteRenderer>("Lamp").sprite.name);
        var log = Play("click SetLocalization");
        Assert.Equal(Language(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName), Get<Localization>("Localization").ActiveLanguage);
        Assert.Contains(Get<Localization>("Localization").ActiveLanguage, log);
    }

    static string Language(string iso)
    {
        // ru, uk and be map to RU, es to ES and everything else to EN; for example de gives EN.
        return iso == "ru" || iso == "uk" || iso == "be" ? "RU" : iso == "es" ? "ES" : "EN";
    }

    [Fact]
    public void SetLocalization_TheLanguageTable_AndPositionToWithNoTargetDoesNothing()
    {
        // The culture is restored in finally, so a failed assert cannot leave the process on
        // another culture.
        var before = CultureInfo.CurrentUICulture;
        try
        {
            foreach (var culture in new[] { "en-US", "ru-RU", "uk-UA", "be-BY", "es-ES", "de-DE" })
            {
                CultureInfo.CurrentUICulture = new CultureInfo(culture);
                Play("click SetLocalization");
                Assert.Equal(Language(culture.Substring(0, 2)), Get<Localization>("Localization").ActiveLanguage);
            }
        }
        finally
        {
            CultureInfo.CurrentUICulture = before;
        }

        // PositionNothing has no target: Mark keeps its place, no error is logged and the next
        // command still runs.
        var log = Play("click PositionNothing", "click SetImage");
        Assert.Contains("Commands: SetImage", log);
        Assert.Equal(new Vector3(-3, 4).ToString(), Events.Object("Mark").transform.position.ToString());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CopierMirrorsTheListedVariables_AlsoWhenEnabledAgain()
    {
        Play("wait 1");
        // A change on Main reaches Park within 0.1 seconds.
        Get<Flowchart>("Main").SetStringVariable("playerName", "Anna");
        Play("wait 0.1");
        Assert.Equal("Anna", Get<Flowchart>("Park").GetStringVariable("playerName"));
        Assert.Equal(0, Var("Park", "relationLevel"));
        Play("click Earn60", "wait 0.1");
        Assert.Equal(1, Var("Park", "relationLevel"));

        var copier = Events.Object("Copier");
        // A change made while the copier is disabled is copied at once when it is enabled again,
        // with no wait.
        copier.SetActive(false);
        Get<Flowchart>("Main").SetStringVariable("playerName", "Bella");
        copier.SetActive(true);
        Assert.Equal("Bella", Get<Flowchart>("Park").GetStringVariable("playerName"));
    }

    [Fact]
    public void SceneHelpers()
    {
        // The billboard shows ad-1 at 0.5 seconds, ad-2 at 1.5 seconds and ad-1 again at 3.5
        // seconds.
        Play("wait 0.5");
        Assert.Equal("ad-1", Get<SpriteRenderer>("Billboard").sprite.name);
        Play("wait 1");
        Assert.Equal("ad-2", Get<SpriteRenderer>("Billboard").sprite.name);
        Play("wait 2");
        Assert.Equal("ad-1", Get<SpriteRenderer>("Billboard").sprite.name);

        Assert.Equal(0.5f, Get<Image>("FlickerLight").color.r, 1);
        Assert.Equal(0.5f, Get<SpriteRenderer>("Sign").color.r, 1);

        // Samples the bird's x every 0.05 seconds for 10 seconds; it must span -5 to 5 within one
        // decimal.
        var xs = Enumerable.Range(0, 200).Select(i => { Play("wait 0.05"); return Events.Object("Bird").transform.position.x; }).ToList();
        Assert.Equal(-5, xs.Min(), 1);
        Assert.Equal(5, xs.Max(), 1);

        Play("mouse 1080 1920", "wait 0.1");
        Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(1080, 1920)).ToString(), Events.Object("Cursor").transform.position.ToString());

        // Hovering greys the cat and leaving makes it white; dragging from press to release at
        // screen point 0, 0 leaves it there.
        Play("send Cat OnMouseEnter");
        Assert.Equal(Color.gray, Get<SpriteRenderer>("Cat").color);
        Play("send Cat OnMouseDown", "mouse 0 0", "wait 0.1", "send Cat OnMouseUp", "mouse 540 960", "wait 0.1", "send Cat OnMouseExit");
        Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(0, 0)).x, Events.Object("Cat").transform.position.x, 3);
        Assert.Equal(Color.white, Get<SpriteRenderer>("Cat").color);

        Assert.Equal(30, Camera.main.orthographicSize);
        // The slider sets the camera size and saves it. The handle fades after 20 idle seconds,
        // ShowZoom restores full alpha, and the size survives a restart.
        Get<Slider>("ZoomSlider").value = 40;
        Assert.Equal(40, Camera.main.orthographicSize);
        Assert.Equal("40", Saved("OrctograficSize"));
        Play("wait 20");
        Assert.True(Get<Image>("ZoomHandle").color.a < 1);
        Play("click ShowZoom");
        Assert.Equal(1, Get<Image>("ZoomHandle").color.a);
        Restart();
        Play("wait 0.1");
        Assert.Equal(40, Camera.main.orthographicSize);
    }

    [Fact]
    public void KeySWritesAScreenshot()
    {
        Play("wait 1", "key s");
        // One file after the key press and still one a second later, so a press writes exactly one
        // screenshot.
        Assert.Single(Directory.GetFiles(Dir, "Screenshot*.png"));
        Play("wait 1");
        Assert.Single(Directory.GetFiles(Dir, "Screenshot*.png"));
    }

    /// <summary>
    /// Returns a 33-byte buffer with the header bytes at the start and each dimension stored high
    /// byte first, width at offsets 18 and 19 and height at 22 and 23. For example, 300 is stored
    /// as 1 and 44.
    /// </summary>
    static byte[] Png(int width, int height)
    {
        var png = new byte[33];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
        png[18] = (byte)(width >> 8);
        png[19] = (byte)width;
        png[22] = (byte)(height >> 8);
        png[23] = (byte)height;
        return png;
    }

    [Fact]
    public void ClothesTester_LoadsThePartsStepsAnimationsAndTaps()
    {
        Directory.CreateDirectory(Path.Combine(Dir, "Clothes"));
        File.WriteAllBytes(Path.Combine(Dir, "Clothes", "Body.png"), Png(300, 500));
        File.WriteAllBytes(Path.Combine(Dir, "Clothes", "Neck.png"), Png(80, 60));
        var log = Play("wait 1", "open ClothesTester", "click UpdateClothes", "show ClothesTester");
        // The status line shows the folder path, and a part with no file is reported as none.
        Assert.Contains("TesterStatus: text \"Файлы ожидаются в папке: " + Dir + "/Clothes/\"", log);
        Assert.Contains("Body: sprite loaded 300x500", log);
        Assert.Contains("Neck: sprite loaded 80x60", log);
        Assert.Contains("Back: sprite none", log);

        var animator = Get<Animator>("TesterCharacter");
        // Tapped is set by the click and cleared within 0.6 seconds.
        Play("click Tap");
        Assert.True(animator.GetBool("Tapped"));
        Play("wait 0.6");
        Assert.False(animator.GetBool("Tapped"));

        // Stopping disables the animator; NextAnimation enables it again and sets Idle to 1.
        // Tentacles toggles Idle to -1 and back to 1.
        Play("click StopAnimation");
        Assert.False(animator.enabled);
        Play("click NextAnimation");
        Assert.Equal(1, animator.Parameters["Idle"]);
        Assert.True(animator.enabled);
        Play("click Tentacles");
        Assert.True(animator.GetBool("Tentacle"));
        Assert.Equal(-1, animator.Parameters["Idle"]);
        Play("click Tentacles");
        Assert.Equal(1, animator.Parameters["Idle"]);
    }

    [Fact]
    public void ClothesTester_ChangeAnimationWrapsBothWays()
    {
        // Previous from 0 wraps to 3, and Next from 3 wraps to 0.
        Play("wait 1", "open ClothesTester", "click PreviousAnimation");
        var animator = Get<Animator>("TesterCharacter");
        Assert.Equal(3, animator.Parameters["Idle"]);
        Play("click NextAnimation");
        Assert.Equal(0, animator.Parameters["Idle"]);
    }

    [Fact]
    public void UtilEvaluate()
    {
        // Checks operator precedence, modulo, non-integer division and left-to-right subtraction,
        // where 1-1-1 must be -1.
        Assert.Equal(14, Util.Evaluate("2+3*4"));
        Assert.Equal(1, Util.Evaluate("7%3"));
        Assert.Equal(2.5, Util.Evaluate("5/2"));
        Assert.Equal(-1, Util.Evaluate("1-1-1"));
    }
}

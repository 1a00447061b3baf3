/*
 * Plays the Molot, Tier and Cleaning games through script commands and checks how each one ends.
 * Each test waits a second, opens its game, then clicks, waits, moves the pointer or sends trigger
 * messages. It asserts on the log text that Play returns, such as "Cinema: VictoryMolot", and on
 * live objects read through Get and Events.Object. The helpers read game state again on every
 * call, because the controllers show and hide objects between calls.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ActionGameTests : GameTest
{
    // Whack the boys

    static BoyController[] Boys { get { return Get<MolotController>("Molot").boys; } }

    /// <summary>
    /// Counts the boys whose Showed flag is set, that is, how many are up right now.
    /// </summary>
    static int Up()
    {
        return Boys.Count(b => b.Animator.GetBool("Showed"));
    }

    /// <summary>
    /// Clicks each boy whose head is enabled, as "Boy 1" onward, and stops once Molot closes,
    /// because a whack can end the game partway through the loop.
    /// </summary>
    string WhackAll()
    {
        string log = "";
        for (int i = 0; i < Boys.Length && Events.Object("Molot").activeSelf; i++)
            if (Boys[i].Head.enabled)
                log += Play("click Boy " + (i + 1));
        return log;
    }

    [Fact]
    public void Molot_BoysPopUpFasterAndWhackingThemUntilTheEndWins()
    {
        Play("wait 1", "open Molot", "wait 0.1");
        Assert.Equal(1, Up());
        Assert.Contains("Cinema: DefeatSound", WhackAll());
        Assert.Equal(0, Up());
        // After the first whack the next boy rises 8.7 to 9.0 seconds later, and after the second
        // 7.45 to 7.75 seconds later, which shows the speed-up.
        Play("wait 8.7");
        Assert.Equal(0, Up());
        Play("wait 0.3");
        Assert.Equal(1, Up());
        WhackAll();
        Play("wait 7.45");
        Assert.Equal(0, Up());
        Play("wait 0.3");
        Assert.Equal(1, Up());

        string log = "";
        // Ninety rounds of whacking and half a second of waiting give 45 seconds of play, within
        // which the game must be won and never failed.
        for (int i = 0; i < 90; i++)
            log += WhackAll() + Play("wait 0.5");
        Assert.DoesNotContain("FailMolot", log);
        Assert.Contains("Cinema: VictoryMolot", log);
        Assert.False(Events.Object("Molot").activeSelf);
    }

    [Fact]
    public void Molot_DamageBuildsOnlyWhileHeadsAreShown()
    {
        Play("wait 1", "open Molot");
        string log = "";
        // Twenty seconds with every head whacked do not fail the game, but then 15 idle seconds
        // with heads left up do.
        for (int i = 0; i < 40; i++)
            log += WhackAll() + Play("wait 0.5");
        Assert.DoesNotContain("FailMolot", log);
        Assert.Contains("Cinema: FailMolot", Play("wait 15"));
    }

    // Shooting gallery

    static TierController Tier { get { return Get<TierController>("Tier"); } }

    static bool Defeated(Animator target)
    {
        return target.GetBool("Defeated");
    }

    /// <summary>Waits, frame by frame, until the aim is over a standing target (or far from all), then fires.</summary>
    string Shoot(bool hit)
    {
        // At most 1000 frames of 0.016 seconds, about 16 seconds, then an empty log.
        for (int i = 0; i < 1000; i++)
        {
            var aim = Tier.Aim.transform.position;
            var near = Tier.Targets.Where(t => Vector3.Distance(t.transform.position, aim) < (hit ? 0.1f : 0.6f));
            if (hit ? near.Any(t => !Defeated(t)) : !near.Any())
                return Play("click Fire");
            Play("wait 0.016");
        }
        return "";
    }

    /// <summary>
    /// A fresh round holds 12 active bullets, since one shot leaves 11.
    /// </summary>
    static int BulletsLeft()
    {
        return Tier.Bullets.Count(b => b.activeSelf);
    }

    [Fact]
    public void Tier_ShotsHitTargetsAndAllHitWins()
    {
        Play("wait 1", "open Tier", "wait 0.2");
        var log = Shoot(true);
        Assert.Contains("Park: ShotSound", log);
        Assert.Contains("Park: DefeatSound", log);
        Assert.Equal(1, Tier.Targets.Count(Defeated));
        Assert.Equal(11, BulletsLeft());
        log = Shoot(true) + Shoot(true);
        Assert.Contains("Park: TireWin", log);
        Assert.False(Events.Object("Tier").activeSelf);
    }

    [Fact]
    public void Tier_AMissHitsNothing_TooFewBulletsFailAndTheNextCircleIsSmaller()
    {
        Play("wait 1", "open Tier", "wait 0.2");
        // The aim circle starts 0.24 from the centre, and after a failed round it is 0.216, that
        // is 0.24 times 0.9, checked to three decimals.
        Assert.Equal(0.24f, Vector3.Distance(Tier.Aim.transform.localPosition, Vector3.zero), 3);
        var log = Shoot(false);
        Assert.DoesNotContain("DefeatSound", log);
        Assert.Equal(11, BulletsLeft());
        // Nine misses leave the round running, and the tenth fails it.
        for (int i = 0; i < 8; i++)
            log = Shoot(false);
        Assert.DoesNotContain("TireFail", log);
        Assert.Contains("Park: TireFail", Shoot(false));
        Assert.False(Events.Object("Tier").activeSelf);

        Play("open Tier", "wait 0.2");
        Assert.Equal(12, BulletsLeft());
        Assert.Equal(0.216f, Vector3.Distance(Tier.Aim.transform.localPosition, Vector3.zero), 3);
    }

    // Cleaning

    string Touch(string marker)
    {
        return Play("send Napkin OnTriggerEnter2D " + marker);
    }

    [Fact]
    public void Cleaning_TheNapkinFollowsThePointerAndMarkersInOrderCompleteTheLevels()
    {
        // 540, 960 is the centre of the 1080 by 1920 Screen, so the napkin's x must equal the
        // camera's world point there, and its z stays 0.
        Play("wait 1", "open Cleaning", "click TakeNapkin", "mouse 540 960", "wait 0.1");
        var napkin = Events.Object("Napkin");
        Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(540, 960)).x, napkin.transform.position.x, 3);
        Assert.Equal(0, napkin.transform.position.z);
        Assert.False(Events.Object("Arrows").activeSelf);

        Touch("L1Marker1");
        Assert.False(Events.Object("L1Marker1").activeSelf);
        Touch("L1Marker2");
        Touch("L1Marker3");
        Assert.False(Events.Object("Level1").activeSelf);
        Assert.True(Events.Object("Level2").activeSelf);
        Assert.True(Events.Object("Arrows").activeSelf);
        // Finishing a level parks the napkin at y -10, so TakeNapkin must be clicked again.
        Assert.Equal(-10, napkin.transform.position.y);

        var log = Play("click TakeNapkin") + Touch("L2Marker1") + Touch("L2Marker2") + Touch("L2Marker3");
        Assert.Contains("Cafe: CompleteCleaning", log);
        Assert.False(Events.Object("Cleaning").activeSelf);
    }

    [Fact]
    public void Cleaning_AMarkerOutOfOrderResetsTheLevel_TimeOutEnds()
    {
        Play("wait 1", "open Cleaning", "click TakeNapkin", "mouse 100 100", "wait 0.1");
        Touch("L1Marker1");
        // Marker 3 before marker 2 resets level 1: marker 1 shows again and the napkin is parked,
        // and after that marker 2 on its own is ignored.
        Touch("L1Marker3");
        Assert.True(Events.Object("L1Marker1").activeSelf);
        Assert.Equal(-10, Events.Object("Napkin").transform.position.y);
        Play("click TakeNapkin");
        Touch("L1Marker2");
        Assert.True(Events.Object("L1Marker2").activeSelf);

        // The game ends between about 58.1 and 60.1 seconds after opening.
        Assert.DoesNotContain("EndCleaning", Play("wait 58"));
        Assert.Contains("Cafe: EndCleaning", Play("wait 2"));
    }
}

/*
 * Checks the main scene's startup, balances, daily check, relation level, sound button and ads
 * through Play scripts, flowchart variables, saved values and restarts. The daily-check tests
 * answer the game's time request from loopback port 123, through NtpServer or a one-shot
 * UdpClient, and read the Start flowchart's time variable: 2 when no server answers, 0 for a new
 * day and 1 for the same day. Several tests write PlayerPrefs before calling Restart, so startup
 * reads the prepared value.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CoreTests : GameTest
{
    [Fact]
    public void StartLoadsBalancesRunsStartAndReadsTheSavedOnesAfterARestart()
    {
        var log = Play("wait 1", "show Main");
        Assert.Contains("Main: Start", log);
        Assert.Contains("flowchart Main: relationLevel=0, totalBalance=10, currentBalance=10", log);

        // Earning raises both balances and spending lowers only the current one, so after a
        // restart they read 70 and 67 from storage.
        Play("click Earn60", "click Spend3");
        Restart();
        Play("wait 1");
        Assert.Equal(70, Var("Main", "totalBalance"));
        Assert.Equal(67, Var("Main", "currentBalance"));
    }

    [Fact]
    public void DailyCheck_TimeServerGivesNewDayThenSameDay_NoServerGivesTwo()
    {
        Play("wait 0.1");
        // With no server answering, time is 2 and lastTime is not saved.
        Assert.Equal(2, Var("Start", "time"));
        Assert.Null(Saved("lastTime"));

        using (new NtpServer())
        {
            // The first restart with a server is a new day and saves lastTime; the second restart
            // falls on the same day and gives 1.
            Restart();
            Assert.Equal(0, Var("Start", "time"));
            Assert.NotNull(Saved("lastTime"));
            Restart();
            Assert.Equal(1, Var("Start", "time"));
        }
    }

    [Fact]
    public void DailyCheck_GoesByTheServersClockNotTheDevices()
    {
        // lastTime is set from the device's clock, while the server replies two days ahead; a
        // result of 0 shows the server's clock decides.
        PlayerPrefs.SetInt("lastTime", (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        using (var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 123)))
        {
            // Only the first request gets a reply, and the socket is disposed once Restart
            // returns, so the exchange must finish during startup.
            server.ReceiveAsync().ContinueWith(request =>
            {
                var reply = NtpServer.Reply(request.Result.Buffer, DateTime.UtcNow.AddDays(2));
                server.Send(reply, reply.Length, request.Result.RemoteEndPoint);
            });
            Restart();
        }
        Assert.Equal(0, Var("Start", "time"));
    }

    [Fact]
    public void ChangeBalance_CoinPopupFliesAndFadesAndTheShownBalanceCatchesUpLater()
    {
        Play("wait 5");
        // The shown balance ends with two spaces.
        Assert.Equal("10  ", Get<Text>("Balance").text);

        var log = Play("click Earn60", "wait 0.1", "show Coins");
        // The popup reads +60 in green and starts at alpha 0.9.
        Assert.Matches("Coin\\(Clone\\): text \"\\+60\" RGBA\\(0.000, 1.000, 0.000, 0.9", log);
        Assert.Equal("70", Saved("totalBalance"));
        // The saved and flowchart values change at once, while the shown balance stays at 10 a
        // second later. The popup is fully faded after 1.2 seconds, and the shown balance reads 70
        // only after 5 more seconds.
        Assert.Contains("totalBalance=70, currentBalance=70", Play("show Main"));
        Play("wait 1");
        Assert.Equal("10  ", Get<Text>("Balance").text);
        Assert.Contains("text \"+60\" RGBA(0.000, 1.000, 0.000, 0.000)", Play("wait 0.2", "show Coins"));
        Play("wait 5");
        Assert.Equal("70  ", Get<Text>("Balance").text);
    }

    [Fact]
    public void SpendingLowersOnlyCurrent_SmallChangeSavedFiveSecondsLater()
    {
        var log = Play("wait 1", "click Spend3", "wait 0.1", "show Coins");
        // A spend pops up in red and leaves totalBalance unchanged.
        Assert.Contains("text \"-3\" RGBA(1.000, 0.000, 0.000", log);
        Assert.Contains("totalBalance=10, currentBalance=7", Play("show Main"));
        // Measured from the spend, currentBalance is still unsaved at 3.1 seconds and saved by 6.1
        // seconds.
        Assert.Null(Saved("currentBalance"));
        Play("wait 3");
        Assert.Null(Saved("currentBalance"));
        Play("wait 3");
        Assert.Equal("7", Saved("currentBalance"));
        Assert.Equal("10", Saved("totalBalance"));
    }

    [Fact]
    public void CrossingARangeRaisesTheLevelAndOpensTheNewContentWindow()
    {
        Play("wait 1");
        Assert.Equal("0", Get<Text>("RelationLevel").text);
        // At level 0 with 10 coins the bar is 0.2 full; after reaching level 1 with 70 coins it is
        // again 0.2.
        Assert.Equal(0.2f, Get<Image>("RelationBar").fillAmount, 3);

        var log = Play("click Earn60", "wait 0.1");
        Assert.Contains("GUI: UpdateRelationsLevel", log);
        Assert.Equal(1, Var("GUI", "relationLevel"));
        Assert.Equal(1, Var("Main", "relationLevel"));
        Assert.True(Events.Object("NewContent").activeSelf);
        Assert.Equal("1", Get<Text>("RelationLevel").text);
        Assert.Equal(0.2f, Get<Image>("RelationBar").fillAmount, 3);
    }

    [Fact]
    public void BelowTheFirstRangeIsMinusOne_PastTheLastIsTheLastLevel()
    {
        Play("wait 1");
        // Raising the first range to 100 puts 70 coins below every range, so the level shows -1
        // and the bar reads 0.7.
        Get<RelationLevelController>("RelationLevelController").RelationLevels[0].Range = 100;
        Play("click Earn60", "wait 0.1");
        Assert.Equal("-1", Get<Text>("RelationLevel").text);
        Assert.Equal(0.7f, Get<Image>("RelationBar").fillAmount, 3);

        // Sixteen more earns bring the total to 1030, past the last range; the level stays at 4
        // and no error is logged.
        for (int i = 0; i < 16; i++)
            Play("click Earn60");
        Play("wait 0.1");
        Assert.Equal("4", Get<Text>("RelationLevel").text);
        Assert.Equal(4, Var("Main", "relationLevel"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SoundButtonStepsThroughTheIconsWrapsAndSaves()
    {
        Play("wait 0.1");
        var icon = Get<Image>("Sound");
        var music = FungusManager.Instance.MusicManager;
        Assert.Equal("sound-on", icon.sprite.name);
        // Each click moves off, half, on, off, with volumes 0, 0.5, 1 and 0. The fourth click
        // wraps around, saves "0", and the restart shows the saved icon.
        var steps = new[] { "sound-off", "sound-half", "sound-on", "sound-off" };
        var volumes = new[] { 0f, 0.5f, 1f, 0f };
        for (int i = 0; i < 4; i++)
        {
            Play("click Sound");
            Assert.Equal(steps[i], icon.sprite.name);
            Assert.Equal(volumes[i], music.Volume);
        }
        Assert.Equal("0", Saved("volume"));
        Restart();
        Assert.Equal("sound-off", Get<Image>("Sound").sprite.name);
    }

    [Fact]
    public void BannerInterstitialsAndTheRewardedVideo()
    {
        var log = Play("wait 0.1");
        Assert.Contains("Ads: banner hidden", log);
        Assert.Contains("Ads: banner shown", Play("click ShowBanner"));
        Assert.Contains("Ads: banner hidden", Play("click HideBanner"));

        var shown = new bool[4];
        // Only the first and fourth interstitial clicks show an ad.
        for (int i = 0; i < 4; i++)
            shown[i] = Play("click Interstitial").Contains("Ads: interstitial shown");
        Assert.Equal(new[] { true, false, false, true }, shown);

        Assert.True(Get<Button>("Rewarded").interactable);
        // Watching the video raises the current balance from 10 to 60, disables the button and
        // saves the time.
        log = Play("click Rewarded", "wait 1");
        Assert.Contains("Ads: rewarded video watched", log);
        Assert.Equal(60, Var("Main", "currentBalance"));
        Assert.False(Get<Button>("Rewarded").interactable);
        Assert.NotNull(Saved("LastRewardedTime"));
    }

    [Fact]
    public void RewardedButtonStaysLockedWithinFiveMinutesOfTheLastReward()
    {
        // Seconds since the Unix epoch, the same unit stored under LastRewardedTime.
        int now = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        // 200 seconds ago falls inside the five-minute lock, so the button stays disabled and a
        // click is refused; 301 seconds is just past 300, so the button is enabled.
        PlayerPrefs.SetInt("LastRewardedTime", now - 200);
        Restart();
        Play("wait 2");
        Assert.False(Get<Button>("Rewarded").interactable);
        Assert.Contains("Rewarded cannot be pressed", Play("click Rewarded"));

        PlayerPrefs.SetInt("LastRewardedTime", now - 301);
        Restart();
        Play("wait 0.1");
        Assert.True(Get<Button>("Rewarded").interactable);
    }
}

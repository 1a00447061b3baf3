/*
 * Manages Google Mobile Ads: a bottom banner, an interstitial, and a rewarded video that adds
 * coins to the game balance. Start requests the banner and hides it at once, requests the
 * interstitial, subscribes to the rewarded-video events and loads the first video. The rewarded
 * button is locked when a video opens, fails to load or pays out. FixedUpdate unlocks it once a
 * video has loaded and 300 seconds have passed since the last reward, which is kept in PlayerPrefs
 * as Unix seconds. Closing a video, or leaving the app from it, loads the next one.
 */
using System;
using System.Xml.XPath;
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class SocialController : MonoBehaviour {

    public GameController GameController;
    public RelationLevelController RelationController;
    public Button RewardedButton;

    public string BannerAndroid;
    public string BannerIOS;

    public string InterstitialAndroid;
    public string InterstitialIOS;

    public string RewardedAndroid;
    public string RewardedIOS;

    private InterstitialAd interstitial;
    private BannerView bannerView;
    private RewardBasedVideoAd rewardBasedVideo;

    /// <summary>
    /// Cleared when a video opens and set when its reward is paid.
    /// </summary>
    bool RewardReceived;
    /// <summary>
    /// Unix seconds of the last paid reward. It defaults to 0 when nothing is saved, so the first
    /// loaded video unlocks the button straight away.
    /// </summary>
    int lastRewardedTime;
    /// <summary>
    /// Set by the load handler and polled by FixedUpdate, which clears it once the button is
    /// unlocked.
    /// </summary>
    bool startUnlockTimer;

    bool showBanner = true;
    /// <summary>
    /// Starts at 2, so the first ShowInterstitial call reaches 3 and may show an ad. After that,
    /// only every third call (6, 9, ...) does.
    /// </summary>
    int interstitialCount = 2;

    void Start() {
        RequestBanner();
        // Clears showBanner, so HandleOnAdLoaded hides the banner again when it finishes loading.
        HideBanner();
        RequestInterstitial();

        lastRewardedTime = PlayerPrefs.GetInt("LastRewardedTime", 0);

        rewardBasedVideo = RewardBasedVideoAd.Instance;
        // Called when an ad request has successfully loaded.
        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        // Called when an ad request failed to load.
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        // Called when an ad is shown.
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        // Called when the user should be rewarded for watching a video.
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        // Called when the ad is closed.
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        // Called when the ad click caused the user to leave the application.
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoClosed;

        RequestRewardBasedVideo();
    }

    void FixedUpdate() {
        // Cooldown of 300 seconds: after a reward at Unix time 1000, the button unlocks on the
        // first fixed step after 1300, provided a video has loaded.
        if (startUnlockTimer && lastRewardedTime + (60 * 5) < UnixTime()) {
            UnlockButton();
            startUnlockTimer = false;
        }
    }

    private void RequestRewardBasedVideo() {
        string adUnitId = RewardedAndroid;

        AdRequest request = new AdRequest.Builder()
            .Build();

        rewardBasedVideo.LoadAd(request, adUnitId);
    }

    private void HandleRewardBasedVideoLoaded(object sender, EventArgs args) {
        startUnlockTimer = true;
    }

    /// <summary>
    /// Locks the button and retries the load at once, with no delay between attempts.
    /// </summary>
    private void HandleRewardBasedVideoFailedToLoad(object sender, EventArgs args) {
        LockButton();
        RequestRewardBasedVideo();
    }

    private void HandleRewardBasedVideoOpened(object sender, EventArgs args) {
        RewardReceived = false;
        LockButton();
    }

    private void HandleRewardBasedVideoRewarded(object sender, Reward args) {
        LockButton();
        RewardReceived = true;
        // Payout is 50 plus 1.5 times the relation level, truncated. For example, level 15 gives
        // 50 + (int)22.5 = 72.
        GameController.ChangeBalance(50 + (int)(RelationController.RelationLevel * 1.5f));
        lastRewardedTime = UnixTime();
        PlayerPrefs.SetInt("LastRewardedTime", lastRewardedTime);
    }

    /// <summary>
    /// Also subscribed to OnAdLeavingApplication, so both paths queue the next video.
    /// </summary>
    private void HandleRewardBasedVideoClosed(object sender, EventArgs args) {
        RequestRewardBasedVideo();
    }

    public void UnlockButton() {
        RewardedButton.interactable = true;
    }

    private void LockButton() {
        RewardedButton.interactable = false;
    }

    /// <summary>
    /// Does nothing while no video is loaded.
    /// </summary>
    public void OnRewardClick() {
        if (rewardBasedVideo.IsLoaded()) {
            rewardBasedVideo.Show();
        }
    }

    private void RequestBanner() {
        string adUnitId = BannerAndroid;

        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);

        bannerView.OnAdLoaded += HandleOnAdLoaded;

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder()
            .Build();

        // Load the banner with the request.
        bannerView.LoadAd(request);
    }

    public void ShowBanner() {
        showBanner = true;
        bannerView.Show();
    }

    /// <summary>
    /// A banner that finishes loading is hidden again unless ShowBanner has been called since the
    /// last HideBanner.
    /// </summary>
    public void HandleOnAdLoaded(object sender, EventArgs args) {
        if (!showBanner) {
            HideBanner();
        }
    }

    public void HideBanner() {
        showBanner = false;
        bannerView.Hide();
    }

    private void RequestInterstitial() {
        string adUnitId = InterstitialAndroid;

        // Destroys the previous interstitial before replacing it with a fresh one.
        if (interstitial != null) {
            interstitial.Destroy();
        }
        interstitial = new InterstitialAd(adUnitId);

        AdRequest request = new AdRequest.Builder()
                .Build();
  
        interstitial.LoadAd(request);
    }

    public void ShowInterstitial() {
        interstitialCount++;
        if (interstitialCount % 3 == 0 && interstitial.IsLoaded()) {
            interstitial.Show();
            // Starts loading the next interstitial right after showing one, so a later third call
            // can find it ready.
            RequestInterstitial();
        }
    }

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, truncated to int.
    /// </summary>
    private int UnixTime() {
        System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        return (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
    }
}

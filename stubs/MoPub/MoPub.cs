// Stand-in for the MoPub Unity SDK (MoPub, MoPubManager events, AdPosition, Reward; global types as in the SDK):
// a requested ad is ready at once; showing it reports closed (a rewarded one first its reward) on a later frame;
// banners log. Host/test switches: MoPub.FailNextAd makes the next rewarded video fail to play; MoPub.SkipNextAd makes the
// player close it before its reward.
using System;
using System.Collections.Generic;
using DalraVo.TransportLayer;
using SdkStandIns;
using UnityEngine;

public enum AdPosition { TopLeft, TopCenter, TopRight, Centered, BottomLeft, BottomCenter }

public struct Reward
{
    public string Label;
    public int Amount;
    public override string ToString() => Label + ": " + Amount;
}

public static class MoPubManager
{
    public static event Action<string, float> OnAdLoadedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;

    internal static void AdLoaded(string unit, float height) => OnAdLoadedEvent?.Invoke(unit, height);
    internal static void InterstitialFailed(string unit, string error) => OnInterstitialFailedEvent?.Invoke(unit, error);
    internal static void InterstitialDismissed(string unit) => OnInterstitialDismissedEvent?.Invoke(unit);
    internal static void RewardedVideoFailedToPlay(string unit, string error) => OnRewardedVideoFailedToPlayEvent?.Invoke(unit, error);
    internal static void RewardedVideoReceivedReward(string unit, string label, float amount) => OnRewardedVideoReceivedRewardEvent?.Invoke(unit, label, amount);
    internal static void RewardedVideoClosed(string unit) => OnRewardedVideoClosedEvent?.Invoke(unit);
}

public static class MoPub
{
    public static bool FailNextAd, SkipNextAd;

    static readonly HashSet<string> interstitials = new HashSet<string>(), rewardedVideos = new HashSet<string>();
    static readonly Dictionary<string, Reward> selectedRewards = new Dictionary<string, Reward>();

    public static bool IsSdkInitialized { get; private set; }

    public static void InitializeSdk(string anyAdUnitId)
    {
        IsSdkInitialized = true;
        Log("initialized with " + anyAdUnitId);
    }

    /// <summary>
    /// These three do nothing here; the real SDK loads its network plugins for the given ad units.
    /// </summary>
    public static void LoadBannerPluginsForAdUnits(string[] bannerAdUnitIds) { }
    public static void LoadInterstitialPluginsForAdUnits(string[] interstitialAdUnitIds) { }
    public static void LoadRewardedVideoPluginsForAdUnits(string[] rewardedVideoAdUnitIds) { }
    public static void ReportApplicationOpen(string iTunesAppId = null) { Log("application open"); }

    public static void CreateBanner(string adUnitId, AdPosition position, BannerType bannerType = BannerType.Size320x50)
    {
        Log("banner " + adUnitId + " created at " + position + " (" + bannerType + ")");
        // The loaded height is always 50 whatever the bannerType, where the real SDK reports the
        // banner's actual height.
        LaterFrame.Run(() => MoPubManager.AdLoaded(adUnitId, 50f));
    }
    public static void ShowBanner(string adUnitId, bool shouldShow) { Log("banner " + adUnitId + (shouldShow ? " shown" : " hidden")); }
    public static void DestroyBanner(string adUnitId) { Log("banner " + adUnitId + " destroyed"); }

    public static void RequestInterstitialAd(string adUnitId)
    {
        // The ad counts as ready at once and no loaded event is raised; the real SDK loads over
        // the network and reports success or failure through MoPubManager.
        interstitials.Add(adUnitId);
    }
    public static bool IsInterstitialReady(string adUnitId) => interstitials.Contains(adUnitId);

    public static void ShowInterstitialAd(string adUnitId)
    {
        if (!interstitials.Remove(adUnitId))
        {
            Log("interstitial " + adUnitId + " not ready");
            LaterFrame.Run(() => MoPubManager.InterstitialFailed(adUnitId, "not ready"));
            return;
        }
        Log("interstitial " + adUnitId + " shown and closed");
        LaterFrame.Run(() => MoPubManager.InterstitialDismissed(adUnitId));
    }

    public static void RequestRewardedVideo(string adUnitId)
    {
        rewardedVideos.Add(adUnitId);
    }
    public static bool HasRewardedVideo(string adUnitId) => rewardedVideos.Contains(adUnitId);
    /// <summary>
    /// Always the one fixed reward, not the rewards configured for the ad unit.
    /// </summary>
    public static List<Reward> GetAvailableRewards(string adUnitId) => new List<Reward> { DefaultReward };
    public static void SelectReward(string adUnitId, Reward selectedReward) { selectedRewards[adUnitId] = selectedReward; }
    static Reward DefaultReward => new Reward { Label = "reward", Amount = 1 };

    public static void ShowRewardedVideo(string adUnitId)
    {
        bool fail = FailNextAd;
        FailNextAd = false;
        if (!rewardedVideos.Remove(adUnitId) || fail)
        {
            string error = fail ? "failed to play (FailNextAd)" : "not ready";
            Log("rewarded video " + adUnitId + " " + error);
            LaterFrame.Run(() => MoPubManager.RewardedVideoFailedToPlay(adUnitId, error));
            return;
        }
        bool skip = SkipNextAd;
        SkipNextAd = false;
        Reward reward = selectedRewards.TryGetValue(adUnitId, out Reward r) ? r : DefaultReward;
        Log("rewarded video " + adUnitId + " shown, " + (skip ? "skipped" : "rewarded " + reward) + ", closed");
        LaterFrame.Run(() =>
        {
            if (!skip) MoPubManager.RewardedVideoReceivedReward(adUnitId, reward.Label, reward.Amount);
            MoPubManager.RewardedVideoClosed(adUnitId);
        });
    }

    static void Log(string line) { Debug.Log("[MoPub] " + line); }
}

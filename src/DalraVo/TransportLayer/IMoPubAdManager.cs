using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// MoPub contract. Initialize with a MonoBehaviour host and any one ad unit ID, then set up
    /// each format with its array of ad unit IDs. Banners, interstitials and rewarded videos are
    /// handled by ad unit ID, and each format can be disabled and re-enabled; re-enabling takes the
    /// unit arrays again. Show results arrive through events keyed by unit ID. Restart exists both
    /// for all formats together and for each format alone.
    /// </summary>
    public interface IMoPubAdManager
    {
        void Initialize(MonoBehaviour container, string anyAdUnitId);

        bool IsSdkInitialized();

        void EnableLocationSupport(bool shouldUseLocation);
        
        void ReportApplicationOpen(string iTunesAppId = null);

        string GetSdkName();

        void SetStatus(bool enabled);

        void Restart();

        void RestartInterstitial();

        void RestartRewardedVideo();

        void RestartBanner();

        void SendAnalyticEvent(string eventName);

        void SetupBanner(string[] bannerAdUnits);

        /// <summary>
        /// Same default size as IAdManager.CreateBanner: 320x50.
        /// </summary>
        void CreateBanner(string adUnitId, AdPosition position, BannerType bannerType = BannerType.Size320x50);

        bool IsBannerReady(string adUnitId);
        bool IsBannerShown(string adUnitId);

        void ShowBanner(string adUnitId);

        void HideBanner(string adUnitId);

        /// <summary>
        /// Besides the ad unit ID, this takes a keywords string.
        /// </summary>
        void RefreshBanner(string adUnitId, string keywords);

        void DestroyBanner(string adUnitId);

        void DisableBanner();

        /// <summary>
        /// Unlike IAdManager.EnableBanner, this needs the banner ad unit IDs passed again.
        /// </summary>
        void EnableBanner(string[] bannerAdUnits);

        bool IsBannerEnabled();

        #region INTERSTITIAL
        event Action<string, AdResult> OnInterstitialShowEvent;

        void SetupInterstitial(string[] interstitialAdUnits);

        void SetInterstitialParameters(int[] requestWaitIntervals);
        void RequestInterstitialAd(string adUnitId);
        void ShowInterstitialAd(string adUnitId);
        bool IsInterstitialReady(string adUnitId);

        void DestroyInterstitialAd(string adUnitId);

        void DisableInterstitialAd();

        /// <summary>
        /// Like EnableBanner, this needs the interstitial ad unit IDs passed again.
        /// </summary>
        void EnableInterstitialAd(string[] interstitialAdUnits);

        bool IsInterstitialEnabled();
        #endregion

        #region REWARDED
        event Action<string, string, AdResult> OnRewardedVideoShowEvent;

        /// <summary>
        /// Rich media units get their own setup call next to SetupRewardedVideo.
        /// </summary>
        void SetupRichMedia(string[] richMediaAdUnits);

        void SetupRewardedVideo(string[] rewardedAdUnits);

        void SetRewardedVideoParameters(int[] requestWaitIntervals);
        void RequestRewardedVideo(string adUnitId);
        void ShowRewardedVideo(string adUnitId, string from);
        bool HasRewardedVideo(string adUnitId);
        List<Reward> GetAvailableRewards(string adUnitId);
        void SelectReward(string adUnitId, Reward selectedReward);
        #endregion
    }
}

/*
 * Facade over MoPub and Unity Ads: each network is initialized with a MonoBehaviour host and its
 * own config, and each can be switched on or off separately. Interstitials, banners and rewarded
 * videos are addressed by ad unit ID. Each format can be disabled and re-enabled, and show
 * outcomes arrive through events that carry the unit ID and an AdResult.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public interface IAdManager
    {
        void InitializeMoPub(MonoBehaviour container, MoPubAdManagerConfig moPubAdManagerConfig);
        void InitializeUnityAds(MonoBehaviour container, UnityAdsManagerConfig unityAdsManagerConfig);

        bool IsMoPubSdkInitialized();
        
        bool IsUnityAdsSdkInitialized();
        
        /// <summary>
        /// The iTunes app ID is optional and defaults to null.
        /// </summary>
        void ReportApplicationOpen(string iTunesAppId = null);

        void SetUnityAdsStatus(bool enabled);

        void SetMopubStatus(bool enabled);
        
        void Restart();
        
        // Interstitial
        void SetInterstitialParameters(int[] requestWaitIntervals);
        void RequestInterstitialAd(string adUnitId);
        void ShowInterstitialAd(string adUnitId);
        bool IsInterstitialReady(string adUnitId);

        void DisableInterstitial();

        void EnableInterstitial();

        bool IsInterstitialEnabled();
        
        event Action<string, AdResult> OnInterstitialShowEvent;

        //Banners
        void CreateBanner(string adUnitId, AdPosition position, BannerType bannerType = BannerType.Size320x50);
        bool IsBannerReady(string adUnitId);
        bool IsBannerShown(string adUnitId);
        void ShowBanner(string adUnitId);
        void HideBanner(string adUnitId);
        void DestroyBanner(string adUnitId);

        bool IsBannerEnabled();

        void DisableBanner();

        void EnableBanner();
        

        // Rewarded Videos
        void SetRewardedVideoParameters(int[] requestWaitIntervals);
        void RequestRewardedVideo(string adUnitId);
        /// <summary>
        /// Besides the unit ID this takes a from label, and the rewarded event carries two strings
        /// along with the AdResult.
        /// </summary>
        void ShowRewardedVideo(string adUnitId, string from);
        bool HasRewardedVideo(string adUnitId);
        /// <summary>
        /// Both work on the Reward choices of a single ad unit.
        /// </summary>
        List<Reward> GetAvailableRewards(string adUnitId);
        void SelectReward(string adUnitId, Reward selectedReward);

        event Action<string, string, AdResult> OnRewardedVideoShowEvent;
    }
}

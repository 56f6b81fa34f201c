/*
 * Settings the TransportLayer component holds for the services it starts: MoPub ad units by
 * format, the Unity Ads game ID and placements, the OneSignal app ID and sender project number,
 * the Adjust app token with the event tokens the game tracks, and the (so far empty) rating and
 * cross-promotion settings.
 */
using System;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    [Serializable]
    public class MoPubAdManagerConfig
    {
        public AdInfo[] InterstitialAdUnits;
        public AdInfo[] RewardedAdUnits;
        public AdInfo[] BannerAdUnits;

        [Serializable]
        public class AdInfo
        {
            public string id;
        }
    }

    [Serializable]
    public class UnityAdsManagerConfig
    {
        public string gameId;
        public string interstitialPlacement;
        public string rewardedPlacement;
    }

    [Serializable]
    public class NotificationManagerConfig
    {
        public string appId;
        public string projectNumber;
    }

    [Serializable]
    public class AppTrackingManagerConfig
    {
        public string appToken;
        public string interstitialAdEventToken;
        public string rewardedAdEventToken;
        public string levelEventToken;
        public string tutorialCompletedEventToken;
    }

    [Serializable]
    public class RatingSystemConfig
    {
    }

    [Serializable]
    public class CrossPromotionConfig
    {
    }
}

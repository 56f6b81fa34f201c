/*
 * The game's one door to ads. Calls are routed by ad unit ID: the Unity Ads placements of
 * UnityAdsManagerConfig go to UnityAdsManager, every other ID to the MoPub SDK. Show outcomes of
 * both networks come back as OnInterstitialShowEvent (unit, result) and OnRewardedVideoShowEvent
 * (unit, from label, result): a rewarded video that paid its reward reports REWARD, one closed
 * early CLOSE, one that failed to play ERROR. The SDK callbacks outlive a scene, so an AdManager
 * whose container is gone unhooks itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalraVo.TransportLayer.Production
{
    /// <summary>
    /// Both networks' outcomes reach the game through the two events below. MoPub outcomes also
    /// send analytics with a "_MoPub" suffix, while Unity Ads outcomes are passed on as they come.
    /// InitializeMoPub and InitializeUnityAds must both run before any routing call, since
    /// IsUnityPlacement reads unityAdsConfig and Restart reads moPubConfig.
    /// </summary>
    public class AdManager : IAdManager
    {
        public event Action<string, AdResult> OnInterstitialShowEvent;
        public event Action<string, string, AdResult> OnRewardedVideoShowEvent;

        /// <summary>
        /// Held only to tell when the scene that built this manager is gone; see Alive.
        /// </summary>
        MonoBehaviour container;
        MoPubAdManagerConfig moPubConfig;
        UnityAdsManagerConfig unityAdsConfig;
        // One for the whole run, as the Unity Ads SDK initializes only once.
        static UnityAdsManager unityAdsManager;

        /// <summary>
        /// MoPub switch set by SetMopubStatus. IsInterstitialReady, HasRewardedVideo and
        /// CreateBanner read it, but the Show calls do not.
        /// </summary>
        bool isMoPubEnabled = true;
        /// <summary>
        /// Read by IsInterstitialReady, so while it is false every interstitial reports not ready;
        /// ShowInterstitialAd does not check it.
        /// </summary>
        bool isInterstitialEnabled = true;
        bool isBannerEnabled = true;
        /// <summary>
        /// Set once Alive has unhooked the SDK callbacks, so the unhooking runs only once.
        /// </summary>
        bool isReleased;

        /// <summary>
        /// MoPub interstitial units this manager has started showing and not yet heard back about.
        /// A fail or dismiss callback for a unit not in here is ignored.
        /// </summary>
        readonly HashSet<string> showingInterstitials = new HashSet<string>();
        /// <summary>
        /// The from label of the rewarded show running on each MoPub unit, handed back in
        /// OnRewardedVideoShowEvent.
        /// </summary>
        readonly Dictionary<string, string> rewardedShowFrom = new Dictionary<string, string>();
        /// <summary>
        /// Units whose current rewarded show has paid; OnRewardedVideoClosed turns membership into
        /// REWARD instead of CLOSE.
        /// </summary>
        readonly HashSet<string> rewardPaidUnits = new HashSet<string>();
        /// <summary>
        /// Banners whose MoPub load has arrived through OnBannerLoaded and that have not been
        /// destroyed since.
        /// </summary>
        readonly HashSet<string> readyBanners = new HashSet<string>();
        /// <summary>
        /// Banners created or shown and not since hidden or destroyed. Membership does not wait for
        /// the load to finish.
        /// </summary>
        readonly HashSet<string> shownBanners = new HashSet<string>();

        #region Initialize
        public void InitializeMoPub(MonoBehaviour container, MoPubAdManagerConfig moPubAdManagerConfig)
        {
            this.container = container;
            moPubConfig = moPubAdManagerConfig;

            string[] interstitialUnits = Ids(moPubConfig.InterstitialAdUnits);
            string[] rewardedUnits = Ids(moPubConfig.RewardedAdUnits);
            string[] bannerUnits = Ids(moPubConfig.BannerAdUnits);

            // The SDK is started with the first interstitial unit, so the config needs at least
            // one; an empty list makes this index throw.
            MoPub.InitializeSdk(interstitialUnits[0]);
            MoPub.LoadInterstitialPluginsForAdUnits(interstitialUnits);
            MoPub.LoadRewardedVideoPluginsForAdUnits(rewardedUnits);
            MoPub.LoadBannerPluginsForAdUnits(bannerUnits);
            // These handlers go onto static SDK events and stay there until Alive finds the
            // container gone.
            MoPubManager.OnInterstitialFailedEvent += OnInterstitialFailed;
            MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissed;
            MoPubManager.OnAdLoadedEvent += OnBannerLoaded;
            MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlay;
            MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
            MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosed;
        }

        public void InitializeUnityAds(MonoBehaviour container, UnityAdsManagerConfig unityAdsManagerConfig)
        {
            this.container = container;
            unityAdsConfig = unityAdsManagerConfig;

            // Only the first AdManager of the run creates and initializes the shared instance with
            // its config. Later ones reuse it, yet each adds its own handlers, and
            // IsUnityPlacement uses its own unityAdsConfig.
            if (unityAdsManager == null)
            {
                unityAdsManager = new UnityAdsManager();
                unityAdsManager.Initialize(unityAdsConfig.gameId, unityAdsConfig.interstitialPlacement, unityAdsConfig.rewardedPlacement);
            }
            unityAdsManager.OnInterstitialShowEvent += OnUnityInterstitialShow;
            unityAdsManager.OnRewardedShowEvent += OnUnityRewardedShow;
        }

        public bool IsMoPubSdkInitialized()
        {
            return MoPub.IsSdkInitialized;
        }

        public bool IsUnityAdsSdkInitialized()
        {
            // Reads the static instance, so InitializeUnityAds must have run at least once in this
            // run.
            return unityAdsManager.IsInitialized();
        }

        public void ReportApplicationOpen(string iTunesAppId = null)
        {
            MoPub.ReportApplicationOpen(iTunesAppId);
        }

        public void SetUnityAdsStatus(bool enabled)
        {
            unityAdsManager.SetStatus(enabled);
        }

        public void SetMopubStatus(bool enabled)
        {
            isMoPubEnabled = enabled;
        }

        /// <summary>
        /// Requests a fresh load for every configured MoPub interstitial and rewarded unit. The
        /// Request methods skip IDs that match a Unity Ads placement.
        /// </summary>
        public void Restart()
        {
            foreach (string unitId in Ids(moPubConfig.InterstitialAdUnits))
                RequestInterstitialAd(unitId);
            foreach (string unitId in Ids(moPubConfig.RewardedAdUnits))
                RequestRewardedVideo(unitId);
        }
        #endregion

        #region Interstitial
        // Loads are requested again by the game itself, so there are no request waits to set.
        public void SetInterstitialParameters(int[] requestWaitIntervals)
        {
        }

        public void RequestInterstitialAd(string adUnitId)
        {
            // Unity Ads placements are not requested here; their readiness comes from
            // unityAdsManager.
            if (IsUnityPlacement(adUnitId))
                return;
            MoPub.RequestInterstitialAd(adUnitId);
        }

        public void ShowInterstitialAd(string adUnitId)
        {
            // Unity Ads interstitials skip the MoPub analytics and bookkeeping; their outcome
            // arrives through OnUnityInterstitialShow.
            if (IsUnityPlacement(adUnitId))
            {
                unityAdsManager.ShowInterstitial();
                return;
            }
            SendAnalyticEvent(AdAnalyticEvents.AD_INT_START.ToString());
            // Recorded before the show starts, so the fail or dismiss callback that follows is
            // recognised as this show's outcome.
            showingInterstitials.Add(adUnitId);
            MoPub.ShowInterstitialAd(adUnitId);
        }

        public bool IsInterstitialReady(string adUnitId)
        {
            if (!isInterstitialEnabled)
                return false;
            if (IsUnityPlacement(adUnitId))
                return unityAdsManager.IsInterstitialReady();
            // Example: after SetMopubStatus(false) this gives false even when the SDK has an ad
            // loaded.
            return isMoPubEnabled && MoPub.IsInterstitialReady(adUnitId);
        }

        public void DisableInterstitial()
        {
            isInterstitialEnabled = false;
        }

        public void EnableInterstitial()
        {
            isInterstitialEnabled = true;
        }

        public bool IsInterstitialEnabled()
        {
            return isInterstitialEnabled;
        }

        void OnInterstitialFailed(string adUnitId, string error)
        {
            // Remove returns false for a unit not recorded, so only the first of fail or dismiss
            // after a show reports an outcome.
            if (Alive() && showingInterstitials.Remove(adUnitId))
                FireInterstitialShowEvent(adUnitId, AdResult.ERROR);
        }

        void OnInterstitialDismissed(string adUnitId)
        {
            if (Alive() && showingInterstitials.Remove(adUnitId))
                FireInterstitialShowEvent(adUnitId, AdResult.CLOSE);
        }

        void FireInterstitialShowEvent(string adUnitId, AdResult result)
        {
            // The event name joins AD_INT_SHOW and the result with an underscore, and
            // SendAnalyticEvent then appends _MoPub, giving one analytic name per outcome kind.
            SendAnalyticEvent($"{AdAnalyticEvents.AD_INT_SHOW}_{result}");
            OnInterstitialShowEvent?.Invoke(adUnitId, result);
        }
        #endregion

        #region Banner
        public void CreateBanner(string adUnitId, AdPosition position, BannerType bannerType = BannerType.Size320x50)
        {
            // Creation needs both switches on. A skipped call leaves the banner out of
            // shownBanners.
            if (!isMoPubEnabled || !isBannerEnabled)
                return;
            SendAnalyticEvent(AdAnalyticEvents.AD_BANNER_REQ.ToString());
            MoPub.CreateBanner(adUnitId, position, bannerType);
            // Marked shown at once, so OnBannerLoaded can send the show analytic when the load
            // lands.
            shownBanners.Add(adUnitId);
        }

        public bool IsBannerReady(string adUnitId)
        {
            return readyBanners.Contains(adUnitId);
        }

        public bool IsBannerShown(string adUnitId)
        {
            return shownBanners.Contains(adUnitId);
        }

        public void ShowBanner(string adUnitId)
        {
            if (!isBannerEnabled)
                return;
            MoPub.ShowBanner(adUnitId, true);
            shownBanners.Add(adUnitId);
        }

        public void HideBanner(string adUnitId)
        {
            // Hiding keeps the banner loaded, so it stays in readyBanners.
            MoPub.ShowBanner(adUnitId, false);
            shownBanners.Remove(adUnitId);
        }

        public void DestroyBanner(string adUnitId)
        {
            // Dropped from both sets, so IsBannerReady and IsBannerShown both turn false.
            MoPub.DestroyBanner(adUnitId);
            shownBanners.Remove(adUnitId);
            readyBanners.Remove(adUnitId);
        }

        public bool IsBannerEnabled()
        {
            return isBannerEnabled;
        }

        public void DisableBanner()
        {
            isBannerEnabled = false;
            // DestroyBanner removes from the two sets, so the loop runs over a copy; enumerating
            // the sets themselves while removing from them would throw.
            List<string> banners = new List<string>(shownBanners);
            banners.AddRange(readyBanners);
            foreach (string adUnitId in banners)
                DestroyBanner(adUnitId);
        }

        public void EnableBanner()
        {
            isBannerEnabled = true;
        }

        void OnBannerLoaded(string adUnitId, float height)
        {
            if (!Alive())
                return;
            readyBanners.Add(adUnitId);
            // A banner created before its load finished sends AD_BANNER_SHOW here once it loads.
            // One hidden in the meantime sends nothing.
            if (shownBanners.Contains(adUnitId))
                SendAnalyticEvent(AdAnalyticEvents.AD_BANNER_SHOW.ToString());
        }
        #endregion

        #region Rewarded
        /// <summary>
        /// Empty, as rewarded loads are likewise requested again by the game.
        /// </summary>
        public void SetRewardedVideoParameters(int[] requestWaitIntervals)
        {
        }

        public void RequestRewardedVideo(string adUnitId)
        {
            if (IsUnityPlacement(adUnitId))
                return;
            MoPub.RequestRewardedVideo(adUnitId);
        }

        public void ShowRewardedVideo(string adUnitId, string from)
        {
            if (IsUnityPlacement(adUnitId))
            {
                // Unity Ads gets the from label itself and reports back through
                // OnUnityRewardedShow.
                unityAdsManager.ShowRewarded(from);
                return;
            }
            SendAnalyticEvent(AdAnalyticEvents.AD_REW_START.ToString());
            // Stored per unit, so a second show on the same unit before its outcome replaces the
            // label.
            rewardedShowFrom[adUnitId] = from;
            // Clears a paid flag left from an earlier show, so it cannot turn this show's close
            // into REWARD.
            rewardPaidUnits.Remove(adUnitId);
            MoPub.ShowRewardedVideo(adUnitId);
        }

        public bool HasRewardedVideo(string adUnitId)
        {
            if (IsUnityPlacement(adUnitId))
                return unityAdsManager.IsRewardedReady();
            return isMoPubEnabled && MoPub.HasRewardedVideo(adUnitId);
        }

        public List<Reward> GetAvailableRewards(string adUnitId)
        {
            return MoPub.GetAvailableRewards(adUnitId);
        }

        public void SelectReward(string adUnitId, Reward selectedReward)
        {
            MoPub.SelectReward(adUnitId, selectedReward);
        }

        void OnRewardedVideoFailedToPlay(string adUnitId, string error)
        {
            // A play failure reports ERROR and consumes the stored label.
            if (Alive())
                FireRewardedShowEvent(adUnitId, AdResult.ERROR);
        }

        void OnRewardedVideoReceivedReward(string adUnitId, string label, float amount)
        {
            // Only marks the unit, because the REWARD outcome is reported when the video closes.
            if (Alive())
                rewardPaidUnits.Add(adUnitId);
        }

        void OnRewardedVideoClosed(string adUnitId)
        {
            // Example: a reward callback followed by a close gives REWARD and clears the flag; a
            // close with no reward before it gives CLOSE.
            if (Alive())
                FireRewardedShowEvent(adUnitId, rewardPaidUnits.Remove(adUnitId) ? AdResult.REWARD : AdResult.CLOSE);
        }

        void FireRewardedShowEvent(string adUnitId, AdResult result)
        {
            // Reads the label ShowRewardedVideo stored for this unit and then drops it, so it
            // relies on a show of that unit having been started through this manager.
            string from = rewardedShowFrom[adUnitId];
            rewardedShowFrom.Remove(adUnitId);
            SendAnalyticEvent($"{AdAnalyticEvents.AD_REW_SHOW}_{result}");
            OnRewardedVideoShowEvent?.Invoke(adUnitId, from, result);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Matches an ID against the two Unity Ads placements of unityAdsConfig. Every other ID,
        /// including unknown ones, goes to MoPub.
        /// </summary>
        bool IsUnityPlacement(string adUnitId)
        {
            return adUnitId == unityAdsConfig.interstitialPlacement || adUnitId == unityAdsConfig.rewardedPlacement;
        }

        static string[] Ids(MoPubAdManagerConfig.AdInfo[] adInfos)
        {
            // Keeps config order, so index 0 of the result is the first configured unit.
            return adInfos.Select(info => info.id).ToArray();
        }

        void OnUnityInterstitialShow(string placementId, AdResult result)
        {
            // No MoPub analytics here; the Unity Ads result is forwarded as is.
            if (Alive())
                OnInterstitialShowEvent?.Invoke(placementId, result);
        }

        void OnUnityRewardedShow(string placementId, string from, AdResult result)
        {
            if (Alive())
                OnRewardedVideoShowEvent?.Invoke(placementId, from, result);
        }

        // False once the container (the TransportLayer of a scene since unloaded) is destroyed; the
        // static MoPub and Unity Ads callbacks are then let go.
        bool Alive()
        {
            // Under Unity's object equality a destroyed container compares equal to null, which is
            // what turns this false after the scene unloads.
            if (container != null)
                return true;
            if (!isReleased)
            {
                isReleased = true;
                MoPubManager.OnInterstitialFailedEvent -= OnInterstitialFailed;
                MoPubManager.OnInterstitialDismissedEvent -= OnInterstitialDismissed;
                MoPubManager.OnAdLoadedEvent -= OnBannerLoaded;
                MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlay;
                MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedReward;
                MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosed;
                unityAdsManager.OnInterstitialShowEvent -= OnUnityInterstitialShow;
                unityAdsManager.OnRewardedShowEvent -= OnUnityRewardedShow;
            }
            return false;
        }

        void SendAnalyticEvent(string eventName)
        {
            // Every name gets the _MoPub suffix and goes to GameAnalytics, Firebase and Facebook.
            // Only the MoPub paths call this.
            TransportLayer.AnalyticManager.SendEvent($"{eventName}_MoPub", AnalyticPlatform.GameAnalytics, AnalyticPlatform.Firebase, AnalyticPlatform.Facebook);
        }
        #endregion
    }
}

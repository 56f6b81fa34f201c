/*
 * Drives Unity Monetization interstitial and rewarded placements and reports their results as
 * analytics events. Initialize stores the two placement ids and subscribes to placement state
 * changes before starting the SDK. Those ids are then matched against callbacks and passed to
 * Monetization.IsReady and GetPlacementContent. An interstitial shows only when both the SetStatus
 * flag and SDK readiness allow it. Its result is mapped to an AdResult, sent as an analytic event
 * suffixed _UnityAds to all three platforms, and raised to listeners together with the placement
 * id.
 */
using DalraVo.TransportLayer;
using System;
using UnityEngine;
using UnityEngine.Monetization;

namespace DalraVo.TransportLayer.Production
{
    public class UnityAdsManager : IUnityAdsManager
    {
        /// <summary>
        /// Set only when Initialize runs while the SDK is not yet initialized. State-change
        /// callbacks are matched against these ids.
        /// </summary>
        string interstitialPlacement, rewardedPlacement;
        /// <summary>
        /// Starts false, so no interstitial shows until SetStatus(true) is called.
        /// </summary>
        bool isEnabled;
        public event Action<string, AdResult> OnInterstitialShowEvent;
        public event Action<string, string, AdResult> OnRewardedShowEvent;
        /// <summary>
        /// Forwarded to OnRewardedShowEvent listeners as their second argument.
        /// </summary>
        string rewardedShowFrom;

        public UnityAdsManager()
        {
        }

        public void Initialize(string gameId, string interstitialPlacement, string rewardedPlacement)
        {
            if (!IsInitialized())
            {
                this.interstitialPlacement = interstitialPlacement;
                this.rewardedPlacement = rewardedPlacement;
                if (Monetization.isSupported)
                {
                    // Subscribing before Monetization.Initialize lets the first placement-ready
                    // callbacks reach this handler.
                    Monetization.onPlacementContentStateChange += Monetization_OnPlacementContentStateChange;
                    try
                    {
                        // false turns test mode off. Any exception from startup is logged as a
                        // warning rather than thrown to the caller.
                        Monetization.Initialize(gameId, false);
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning(e);
                    }
                }
            }
            else
            {
                Debug.LogWarning("UnityAdsManager is already initialized");
            }
        }

        public bool IsInitialized()
        {
            return Monetization.isInitialized;
        }

        public void SetStatus(bool enabled)
        {
            isEnabled = enabled;
        }

        #region Monetization Callbacks
        /// <summary>
        /// Only logs Ready and NoFill for the two stored placements. Other states and placement ids
        /// are ignored, and nothing here triggers a show.
        /// </summary>
        private void Monetization_OnPlacementContentStateChange(object sender, PlacementContentStateChangeEventArgs e)
        {
            if (e.placementId.Equals(interstitialPlacement))
            {
                if (e.placementContent.state == PlacementContentState.Ready)
                {
                    Log($"OnInterstitialLoadedEvent");                    
                }
                else if (e.placementContent.state == PlacementContentState.NoFill)
                {
                    Log($"OnInterstitialLoadFailedEvent");                    
                }
            }
            else if (e.placementId.Equals(rewardedPlacement))
            {
                if (e.placementContent.state == PlacementContentState.Ready)
                {
                    Log($"OnRewardedLoadedEvent");
                }
                else if (e.placementContent.state == PlacementContentState.NoFill)
                {
                    Log($"OnRewardedLoadFailedEvent");
                }
            }
        }
        #endregion

        #region Interstitial
        public bool IsInterstitialReady()
        {
            return isEnabled && IsInitialized() && Monetization.IsReady(interstitialPlacement);
        }

        private void FireInterstitialRequestEvent(AdRequestStatus status)
        {
            SendAnalyticEvent($"{AdAnalyticEvents.AD_INT_REQ.ToString()}_{status.ToString()}");
        }

        public void ShowInterstitial()
        {
            if (isEnabled && IsInterstitialReady())
            {
                Log("InterstitialStart");
                // The cast yields null when the placement's content is not show-ad content. In
                // that case nothing is shown and no start event is sent.
                ShowAdPlacementContent placementContent = Monetization.GetPlacementContent(interstitialPlacement) as ShowAdPlacementContent;
                if (placementContent != null)
                {
                    SendAnalyticEvent(AdAnalyticEvents.AD_INT_START.ToString());
                    placementContent.Show(HandleInterstitialShowResult);
                }
            }
        }

        /// <summary>
        /// Failed maps to ERROR, and every other result, Finished included, counts as CLOSE, so
        /// interstitials never report a reward.
        /// </summary>
        private void HandleInterstitialShowResult(ShowResult result)
        {
            Log($"HandleInterstitialShowResult: {result}");
            switch (result)
            {
                case ShowResult.Failed: FireInterstitialShowEvent(AdResult.ERROR); break;
                default: FireInterstitialShowEvent(AdResult.CLOSE); break;
            }
        }

        /// <summary>
        /// The analytic name joins event and result; for example, AD_INT_SHOW with ERROR gives
        /// AD_INT_SHOW_ERROR, to which SendAnalyticEvent then adds _UnityAds.
        /// </summary>
        private void FireInterstitialShowEvent(AdResult result)
        {
            SendAnalyticEvent($"{AdAnalyticEvents.AD_INT_SHOW.ToString()}_{result.ToString()}");
            if(OnInterstitialShowEvent != null)
            {
                OnInterstitialShowEvent(interstitialPlacement, result);
            }
        }
        #endregion

        #region Rewarded
        public bool IsRewardedReady()
        {
            return isEnabled && IsInitialized() && Monetization.IsReady(rewardedPlacement);
        }

        private void FireRewardedRequestEvent(AdRequestStatus status)
        {
            SendAnalyticEvent($"{AdAnalyticEvents.AD_REW_REQ.ToString()}_{status.ToString()}");
        }

        /// <summary>
        /// Calls GameManager.Instance.huodehuizhang directly, without consulting isEnabled,
        /// IsRewardedReady or the Monetization SDK. No rewarded show callback or analytic event
        /// follows from this call.
        /// </summary>
        public void ShowRewarded(string from)
        {
            Debug.LogError("----EarBadage-----");
            GameManager.Instance.huodehuizhang();


        }

        /// <summary>
        /// Unlike interstitials, Finished maps to REWARD, while Skipped and other non-failed
        /// results count as CLOSE.
        /// </summary>
        private void HandleRewardedShowResult(ShowResult result)
        {
            Log($"HandleRewardedShowResult: {result}");
            switch (result)
            {
                case ShowResult.Failed: FireRewardedShowEvent(AdResult.ERROR); break;
                case ShowResult.Finished: FireRewardedShowEvent(AdResult.REWARD); break;
                default: FireRewardedShowEvent(AdResult.CLOSE); break;
            }
        }

        private void FireRewardedShowEvent(AdResult result)
        {
            SendAnalyticEvent($"{AdAnalyticEvents.AD_REW_SHOW.ToString()}_{result.ToString()}");
            if(OnRewardedShowEvent != null)
            {
                OnRewardedShowEvent(rewardedPlacement, rewardedShowFrom, result);
            }
        }
        #endregion

        #region Analytic Manager
        /// <summary>
        /// Sends eventName plus _UnityAds to GameAnalytics, Firebase and Facebook through
        /// TransportLayer.AnalyticManager. Any exception is caught and logged, so ad flow carries
        /// on after an analytics failure.
        /// </summary>
        public void SendAnalyticEvent(string eventName)
        {
            try
            {
                TransportLayer.AnalyticManager.SendEvent($"{eventName}_UnityAds", new AnalyticPlatform[] { AnalyticPlatform.GameAnalytics, AnalyticPlatform.Firebase, AnalyticPlatform.Facebook });
            }
            catch (Exception)
            {
                Debug.Log("Send Analytic exception - AdManager");
            }
        }
        #endregion

        private void Log(string log)
        {
        }
    }
}

/*
 * Wraps showing an ad with bookkeeping. Before an interstitial or rewarded request goes to
 * TransportLayer.AdManager, the saved ad count is raised, goal points from GameManager's
 * appTrackingAdGoalParameters are added, the goal event check runs, and an ad event is logged with
 * the label from GetMediation.
 */
using DalraVo.TransportLayer;
using Facebook.Unity;
using UnityEngine;

public class AdUtility
{
    public const string Revive = "revive";
    public const string ClaimBadge = "claimBadge";
    public const string FreeModeRevive = "freeModeRevive";
    public const string TrySkin = "trySkin";
    public const string WatchAdSkin = "watchAdSkin";
    public const string OfferSkin = "offerSkin";
    public const string StartBigger = "startBigger";

    public static void ShowInterstitialAd(string unitId)
    {
        // Points are added before the goal check, so the ad being shown already counts toward the
        // goal.
        SaveManager.Instance.AddInterstitialCount();
        SaveManager.Instance.AddAppTrackingAdGoalPoints(GameManager.Instance.appTrackingAdGoalParameters
            .interstitialPoint);
        AppTrackingAnalyticUtility.CheckAndSendAppTrackingAdGoalEvent();
        AppTrackingAnalyticUtility.InterstitialAdEvent(GetMediation(unitId));
        TransportLayer.AdManager.ShowInterstitialAd(unitId);
    }

    public static void ShowRewardedAd(string unitId, string from)
    {
        Debug.LogError("----ShowRewardedAd1----");
        SaveManager.Instance.AddRewardedCount();
        Debug.LogError("----ShowRewardedAd2----");
        SaveManager.Instance.AddAppTrackingAdGoalPoints(GameManager.Instance.appTrackingAdGoalParameters
            .rewardedPoint);
        Debug.LogError("----ShowRewardedAd3----");
        AppTrackingAnalyticUtility.CheckAndSendAppTrackingAdGoalEvent();
        Debug.LogError("----ShowRewardedAd4----");
        AppTrackingAnalyticUtility.RewardedAdEvent(GetMediation(unitId));
        Debug.LogError("----ShowRewardedAd5----");
        TransportLayer.AdManager.ShowRewardedVideo(unitId, from);
        Debug.LogError("----ShowRewardedAd6----");
    }

    /// <summary>
    /// Looks unitId up in the configured interstitial and rewarded unit lists, then in the two
    /// Unity Ads placements, and returns the label of the first match. An id found nowhere yields
    /// string.Empty, which is still logged with the ad event.
    /// </summary>
    static string GetMediation(string unitId)
    {
        string mediation = string.Empty;

        foreach (MoPubAdManagerConfig.AdInfo info in TransportLayer.MoPubAdManagerConfig.InterstitialAdUnits)
        {
            if (info.id.Equals(unitId))
            {
                mediation = "mopub";
                return mediation;
            }
        }
        
        foreach (MoPubAdManagerConfig.AdInfo info in TransportLayer.MoPubAdManagerConfig.RewardedAdUnits)
        {
            if (info.id.Equals(unitId))
            {
                mediation = "mopub";
                return mediation;
            }
        }

        if (TransportLayer.UnityAdsManagerConfig.interstitialPlacement.Equals(unitId))
        {
            mediation = "unity_direct";
            return mediation;
        }

        if (TransportLayer.UnityAdsManagerConfig.rewardedPlacement.Equals(unitId))
        {
            mediation = "unity_direct";
            return mediation;
        }

        return mediation;
    }
}

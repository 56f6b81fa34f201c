/*
 * Install-tracking events the game reports through TransportLayer.AppTrackingManager, with the
 * event tokens of TransportLayer.AppTrackingManagerConfig. Every interstitial and rewarded ad
 * shown adds its AdGoalParameters points to the save; each time the total reaches the next goal,
 * that goal's event is tracked once and the saved goal index moves on.
 */
using System;
using System.Collections.Generic;
using DalraVo.TransportLayer;

public static class AppTrackingAnalyticUtility
{
    [Serializable]
    public class AdGoalParameters
    {
        public int interstitialPoint = 1;
        public int rewardedPoint = 1;
        public List<int> adGoalPoints = new List<int>();
        public List<string> adGoalEventTokens = new List<string>();
    }

    public static void CheckAndSendAppTrackingAdGoalEvent()
    {
        AdGoalParameters parameters = GameManager.Instance.appTrackingAdGoalParameters;
        if (parameters == null || parameters.adGoalPoints == null || parameters.adGoalEventTokens == null)
            return;

        int points = SaveManager.Instance.GetAppTrackingAdGoalPoints();
        int index = SaveManager.Instance.GetAppTrackingAdGoalIndex();

        while (index < parameters.adGoalPoints.Count && index < parameters.adGoalEventTokens.Count && points >= parameters.adGoalPoints[index])
        {
            TrackEvent(new AppTrackingEvent(parameters.adGoalEventTokens[index])
                .AddCallbackParameter("ad_goal_points", parameters.adGoalPoints[index].ToString()));
            SaveManager.Instance.AddAppTrackingAdGoalIndex();
            index = SaveManager.Instance.GetAppTrackingAdGoalIndex();
        }
    }

    public static void InterstitialAdEvent(string mediation)
    {
        TrackEvent(new AppTrackingEvent(Config()?.interstitialAdEventToken).AddCallbackParameter("mediation", mediation));
    }

    public static void RewardedAdEvent(string mediation)
    {
        TrackEvent(new AppTrackingEvent(Config()?.rewardedAdEventToken).AddCallbackParameter("mediation", mediation));
    }

    public static void LevelEvent(int level)
    {
        TrackEvent(new AppTrackingEvent(Config()?.levelEventToken).AddCallbackParameter("level", level.ToString()));
    }

    public static void TutorialCompletedEvent()
    {
        TrackEvent(new AppTrackingEvent(Config()?.tutorialCompletedEventToken));
    }

    static AppTrackingManagerConfig Config()
    {
        return TransportLayer.AppTrackingManagerConfig;
    }

    // Events without a configured token, or before TransportLayer has started, are left out.
    static void TrackEvent(AppTrackingEvent trackingEvent)
    {
        if (TransportLayer.AppTrackingManager != null && !string.IsNullOrEmpty(trackingEvent.EventToken))
            TransportLayer.AppTrackingManager.TrackEvent(trackingEvent);
    }
}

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

        int points = SaveManager.Instance.GetAppTrackingAdGoalPoints();
        int index = SaveManager.Instance.GetAppTrackingAdGoalIndex();

        while (index < parameters.adGoalPoints.Count && points >= parameters.adGoalPoints[index])
        {
            TransportLayer.AppTrackingManager.TrackEvent(new AppTrackingEvent(parameters.adGoalEventTokens[index])
                .AddCallbackParameter("ad_goal_points", parameters.adGoalPoints[index].ToString()));
            SaveManager.Instance.AddAppTrackingAdGoalIndex();
            index = SaveManager.Instance.GetAppTrackingAdGoalIndex();
        }
    }

    public static void InterstitialAdEvent(string mediation)
    {
        TransportLayer.AppTrackingManager.TrackEvent(new AppTrackingEvent(TransportLayer.AppTrackingManagerConfig.interstitialAdEventToken).AddCallbackParameter("mediation", mediation));
    }

    public static void RewardedAdEvent(string mediation)
    {
        TransportLayer.AppTrackingManager.TrackEvent(new AppTrackingEvent(TransportLayer.AppTrackingManagerConfig.rewardedAdEventToken).AddCallbackParameter("mediation", mediation));
    }

    public static void LevelEvent(int level)
    {
        TransportLayer.AppTrackingManager.TrackEvent(new AppTrackingEvent(TransportLayer.AppTrackingManagerConfig.levelEventToken).AddCallbackParameter("level", level.ToString()));
    }

    public static void TutorialCompletedEvent()
    {
        TransportLayer.AppTrackingManager.TrackEvent(new AppTrackingEvent(TransportLayer.AppTrackingManagerConfig.tutorialCompletedEventToken));
    }
}

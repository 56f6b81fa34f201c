// Stand-in for Unity Ads (UnityEngine.Monetization): initialises at once, every placement is ready; showing reports Finished
// on a later frame, after which the placement reloads (Waiting, then Ready with a state-change event).
// Host/test switch: Monetization.FailNextAd makes the next Show report Failed.
using System;
using System.Collections.Generic;
using SdkStandIns;

namespace UnityEngine.Monetization
{
    public enum PlacementContentState { Ready, NotAvailable, Disabled, Waiting, NoFill }
    public enum ShowResult { Failed, Skipped, Finished }
    public delegate void ShowAdFinishCallback(ShowResult finishState);

    public class PlacementContent
    {
        public string placementId { get; }
        public PlacementContentState state { get; internal set; } = PlacementContentState.Ready;
        public bool ready => state == PlacementContentState.Ready;
        internal PlacementContent(string placementId) { this.placementId = placementId; }
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        internal ShowAdPlacementContent(string placementId) : base(placementId) { }

        public void Show(ShowAdFinishCallback finishCallback = null)
        {
            bool fail = Monetization.FailNextAd || !ready;
            Monetization.FailNextAd = false;
            ShowResult result = fail ? ShowResult.Failed : ShowResult.Finished;
            Debug.Log("[UnityAds] " + placementId + " shown: " + result);
            if (!fail) Monetization.SetState(this, PlacementContentState.Waiting);
            LaterFrame.Run(() =>
            {
                finishCallback?.Invoke(result);
                Monetization.SetState(this, PlacementContentState.Ready);
            });
        }
    }

    public class PlacementContentStateChangeEventArgs : EventArgs
    {
        public string placementId { get; internal set; }
        public PlacementContent placementContent { get; internal set; }
        public PlacementContentState previousState { get; internal set; }
        public PlacementContentState newState { get; internal set; }
    }

    public static class Monetization
    {
        public static bool FailNextAd;
        static readonly Dictionary<string, ShowAdPlacementContent> placements = new Dictionary<string, ShowAdPlacementContent>();

        public static event EventHandler<PlacementContentStateChangeEventArgs> onPlacementContentStateChange;
        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }
        public static string gameId { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            Monetization.gameId = gameId;
            isInitialized = true;
            // testMode only changes this log line here; in Unity Ads it makes the service serve
            // test ads.
            Debug.Log("[UnityAds] initialized game " + gameId + (testMode ? " (test mode)" : ""));
        }

        public static bool IsReady(string placementId) => isInitialized && Get(placementId).ready;
        public static PlacementContent GetPlacementContent(string placementId) => isInitialized ? Get(placementId) : null;

        static ShowAdPlacementContent Get(string placementId)
        {
            // Any id, null included under the empty-string key, gets a placement on first request
            // that starts Ready; Unity Ads only knows the placements set up for the game and
            // reports any other id as not ready.
            if (!placements.TryGetValue(placementId ?? "", out ShowAdPlacementContent content))
                placements[placementId ?? ""] = content = new ShowAdPlacementContent(placementId);
            return content;
        }

        internal static void SetState(PlacementContent content, PlacementContentState newState)
        {
            PlacementContentState previous = content.state;
            if (previous == newState) return;
            content.state = newState;
            onPlacementContentStateChange?.Invoke(null, new PlacementContentStateChangeEventArgs
                { placementId = content.placementId, placementContent = content, previousState = previous, newState = newState });
        }
    }
}

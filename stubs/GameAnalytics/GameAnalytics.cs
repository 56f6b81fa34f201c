// Stand-in for GameAnalyticsSDK.GameAnalytics: initialises at once; design events and custom dimensions are recorded in GameAnalytics.Sent and logged.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public class GameAnalytics : MonoBehaviour
    {
        public static readonly List<string> Sent = new List<string>();
        public static bool Initialized { get; private set; }

        public static void Initialize()
        {
            // No game key or other settings are read here, unlike the real SDK, which takes them
            // from its Settings asset.
            Initialized = true;
            Debug.Log("[GameAnalytics] initialized");
        }

        public static void NewDesignEvent(string eventName) { Record("design " + eventName); }
        public static void NewDesignEvent(string eventName, float eventValue) { Record("design " + eventName + " value=" + eventValue.ToString(CultureInfo.InvariantCulture)); }
        public static void SetCustomDimension01(string customDimension) { Record("dimension01 " + customDimension); }
        public static void SetCustomDimension02(string customDimension) { Record("dimension02 " + customDimension); }
        public static void SetCustomDimension03(string customDimension) { Record("dimension03 " + customDimension); }

        static void Record(string line)
        {
            Sent.Add(line);
            Debug.Log("[GameAnalytics] " + line);
        }
    }
}

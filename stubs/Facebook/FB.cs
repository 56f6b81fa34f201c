// Stand-in for the Facebook Unity SDK (Facebook.Unity.FB): Init succeeds at once; app events are recorded in FB.Sent and logged.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static readonly List<string> Sent = new List<string>();
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// This sets IsInitialized and calls onInitComplete before returning, and it ignores
        /// onHideUnity and authResponse. The SDK calls onHideUnity when Facebook UI is shown or
        /// hidden.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            UnityEngine.Debug.Log("[Facebook] initialized");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { Record("activate app"); }

        /// <summary>
        /// The event is only written to Sent and the log. The SDK sends app events to Facebook.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string line = "event " + logEvent;
            if (valueToSum.HasValue) line += " value=" + valueToSum.Value.ToString(CultureInfo.InvariantCulture);
            if (parameters != null && parameters.Count > 0)
                line += " (" + string.Join(", ", parameters.Select(p => p.Key + "=" + System.Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + ")";
            Record(line);
        }

        static void Record(string line)
        {
            Sent.Add(line);
            UnityEngine.Debug.Log("[Facebook] " + line);
        }
    }
}

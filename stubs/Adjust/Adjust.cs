// Stand-in for the Adjust SDK (com.adjust.sdk): start and tracked events are recorded in Adjust.Sent and logged.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox, Production }
    public enum AdjustLogLevel { Verbose = 1, Debug, Info, Warn, Error, Assert, Suppress }

    public class AdjustConfig
    {
        public string appToken;
        public AdjustEnvironment environment;
        public bool allowSuppressLogLevel;
        public AdjustLogLevel? logLevel;
        public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel = false)
        {
            this.appToken = appToken; this.environment = environment; this.allowSuppressLogLevel = allowSuppressLogLevel;
        }
        public void setLogLevel(AdjustLogLevel logLevel) { this.logLevel = logLevel; }
    }

    public class AdjustEvent
    {
        public string eventToken, currency, transactionId, callbackId;
        public double? revenue;
        public List<string> callbackList = new List<string>(), partnerList = new List<string>();
        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }
        public void setRevenue(double amount, string currency) { revenue = amount; this.currency = currency; }
        public void addCallbackParameter(string key, string value) { callbackList.Add(key); callbackList.Add(value); }
        public void addPartnerParameter(string key, string value) { partnerList.Add(key); partnerList.Add(value); }
        public void setTransactionId(string transactionId) { this.transactionId = transactionId; }
        public void setCallbackId(string callbackId) { this.callbackId = callbackId; }
    }

    public class Adjust : MonoBehaviour
    {
        public static readonly List<string> Sent = new List<string>();
        public static bool Started { get; private set; }

        /// <summary>
        /// This only sets Started and appends a line to Sent, which is also logged. The Adjust SDK
        /// instead starts its tracking session and sends data to Adjust's servers.
        /// </summary>
        public static void start(AdjustConfig adjustConfig)
        {
            Started = true;
            Record("start token=" + adjustConfig.appToken + " environment=" + adjustConfig.environment);
        }

        /// <summary>
        /// The event is only written to Sent and the log, and this happens even if start was never
        /// called. The SDK sends tracked events to Adjust's servers.
        /// </summary>
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            string line = "event " + adjustEvent.eventToken;
            if (adjustEvent.revenue.HasValue) line += " revenue=" + adjustEvent.revenue.Value.ToString(CultureInfo.InvariantCulture) + " " + adjustEvent.currency;
            if (adjustEvent.callbackList.Count > 0) line += " callback=" + string.Join(",", adjustEvent.callbackList);
            if (adjustEvent.partnerList.Count > 0) line += " partner=" + string.Join(",", adjustEvent.partnerList);
            if (adjustEvent.transactionId != null) line += " transaction=" + adjustEvent.transactionId;
            if (adjustEvent.callbackId != null) line += " callbackId=" + adjustEvent.callbackId;
            Record(line);
        }

        static void Record(string line)
        {
            Sent.Add(line);
            Debug.Log("[Adjust] " + line);
        }
    }
}

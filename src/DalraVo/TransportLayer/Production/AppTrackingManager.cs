/*
 * Starts the Adjust SDK once in production mode with logging suppressed, then turns app-defined
 * tracking events into Adjust events. Initialize creates a GameObject carrying the Adjust
 * component before calling Adjust.start, and the isInitilized flag stops later calls from creating
 * a second one. TrackEvent copies revenue, callback and partner parameters, transaction id and
 * callback id onto the event when they are present. It also builds a text summary of what it sent.
 */
using System.Text;
using UnityEngine;
using com.adjust.sdk;

namespace DalraVo.TransportLayer.Production
{
    public class AppTrackingManager : IAppTrackingManager
    {
        /// <summary>
        /// Set only after Adjust.start returns. It guards Initialize, but TrackEvent does not
        /// consult it.
        /// </summary>
        bool isInitilized;

        public AppTrackingManager()
        {
        }

        public void Initialize(AppTrackingManagerConfig appTrackingManagerConfig)
        {
            if (!isInitilized)
            {
                GameObject adjustObj = new GameObject();
                adjustObj.name = "Adjust";
                adjustObj.AddComponent<Adjust>();

                // Suppress is the chosen level, so the comparison passes true as the constructor's
                // third argument. Adjust needs that to accept the suppress level set just after.
                AdjustLogLevel level = AdjustLogLevel.Suppress;
                AdjustConfig adjustConfig = new AdjustConfig(
                    appTrackingManagerConfig.appToken,
                    AdjustEnvironment.Production,
                    level == AdjustLogLevel.Suppress);
                adjustConfig.setLogLevel(level);
                Adjust.start(adjustConfig);
                isInitilized = true;
                Log($"AppTrackingManager initialized");
            }
            else
            {
                Debug.Log("AppTrackingManager already initialized");
            }

        }

        public void TrackEvent(AppTrackingEvent trackingEvent)
        {
            StringBuilder log = new StringBuilder();

            AdjustEvent adjustEvent = new AdjustEvent(trackingEvent.EventToken);

            log.AppendFormat("Token : {0}", trackingEvent.EventToken);

            // Revenue is attached only when the currency is non-empty and the nullable Revenue has
            // a value; either one alone is ignored.
            if (!string.IsNullOrEmpty(trackingEvent.Currency) && trackingEvent.Revenue != null)
            {
                adjustEvent.setRevenue(trackingEvent.Revenue.Value, trackingEvent.Currency);
                log.AppendFormat("\nRevenue : {0}\nCurrency : {1}", trackingEvent.Revenue.Value, trackingEvent.Currency);
            }

            if (trackingEvent.CallbackList != null)
            {
                log.Append("\nCallbackList : ");
                // CallbackList is read as alternating key and value entries, stepped two at a
                // time. For example, ["level","3","mode","easy"] adds level=3 and mode=easy. An
                // odd count makes the last i+1 index run past the end and throw.
                for (int i = 0; i < trackingEvent.CallbackList.Count; i += 2)
                {
                    adjustEvent.addCallbackParameter(trackingEvent.CallbackList[i], trackingEvent.CallbackList[i + 1]);
                    log.AppendFormat("{0},", trackingEvent.CallbackList[i]);
                    log.AppendFormat("{0},", trackingEvent.CallbackList[i + 1]);
                }
            }

            if (trackingEvent.PartnerList != null)
            {
                log.Append("\nPartnerList : ");
                // Uses the same key-then-value pairing as the callback list, added as partner
                // parameters.
                for (int i = 0; i < trackingEvent.PartnerList.Count; i += 2)
                {
                    adjustEvent.addPartnerParameter(trackingEvent.PartnerList[i], trackingEvent.PartnerList[i + 1]);
                    log.AppendFormat("{0},", trackingEvent.PartnerList[i]);
                    log.AppendFormat("{0},", trackingEvent.PartnerList[i + 1]);
                }
            }

            if (!string.IsNullOrEmpty(trackingEvent.TransactionId))
            {
                adjustEvent.setTransactionId(trackingEvent.TransactionId);
                log.AppendFormat("TransactionId : {0} - ", trackingEvent.TransactionId);
            }

            if (!string.IsNullOrEmpty(trackingEvent.CallbackId))
            {
                adjustEvent.setCallbackId(trackingEvent.CallbackId);
                log.AppendFormat("CallbackId : {0} - ", trackingEvent.CallbackId);
            }

            // The event is sent whether or not Initialize has run.
            Adjust.trackEvent(adjustEvent);
            Log(log.ToString());
        }

        void Log(string log)
        {
        }
    }
}

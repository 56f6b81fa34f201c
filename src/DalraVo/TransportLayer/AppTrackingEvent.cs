/*
 * One event for the install tracker: its token, an optional revenue with currency, callback and
 * partner parameters as flat key, value, key, value lists, and optional transaction and callback
 * IDs.
 */
using System.Collections.Generic;

namespace DalraVo.TransportLayer
{
    public class AppTrackingEvent
    {
        public string EventToken;
        public double? Revenue;
        public string Currency;
        public List<string> CallbackList;
        public List<string> PartnerList;
        public string TransactionId;
        public string CallbackId;

        public AppTrackingEvent(string eventToken)
        {
            EventToken = eventToken;
        }

        public AppTrackingEvent AddCallbackParameter(string key, string value)
        {
            if (CallbackList == null)
                CallbackList = new List<string>();
            CallbackList.Add(key);
            CallbackList.Add(value);
            return this;
        }
    }
}

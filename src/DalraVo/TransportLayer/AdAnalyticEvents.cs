/*
 * Analytics event names for ad requests, shows, timeouts, starts and start failures of
 * interstitial, rewarded and banner ads.
 */
namespace DalraVo.TransportLayer
{
    public enum AdAnalyticEvents
    {
        AD_INT_REQ,
        AD_INT_SHOW,
        AD_INT_TIMEOUT,
        AD_REW_REQ,
        AD_REW_SHOW,
        AD_REW_TIMEOUT,
        AD_BANNER_REQ,
        AD_BANNER_SHOW,

        AD_INT_START,
        AD_REW_START,

        AD_INT_START_FAIL,
        AD_REW_START_FAIL,
    }
}

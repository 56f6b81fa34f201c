/*
 * GameAnalytics error severity levels, from Undefined (0) to Critical (5).
 */
namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity
    {
        Undefined,
        Debug,
        Info,
        Warning,
        Error,
        Critical
    }
}

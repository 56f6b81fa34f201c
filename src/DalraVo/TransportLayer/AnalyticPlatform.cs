/*
 * Analytics back ends that SendEvent can target.
 */
namespace DalraVo.TransportLayer
{
    public enum AnalyticPlatform
    {
        GameAnalytics,
        Firebase,
        Facebook
    }
}

/*
 * Install-tracking contract: initialize with a config, then report AppTrackingEvent values.
 */
namespace DalraVo.TransportLayer
{
    public interface IAppTrackingManager
    {
        void Initialize(AppTrackingManagerConfig appTrackingManagerConfig);
        void TrackEvent(AppTrackingEvent trackingEvent);
    }
}

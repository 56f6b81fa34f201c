/*
 * The scene component that owns the game's outside services. On Awake it publishes its configs,
 * creates the Production managers and starts them: analytics (initialized and enabled), the
 * social platform, rating, install tracking, MoPub and Unity Ads behind one AdManager, and counts
 * the session. Push notifications start only when the game asks (InitializeNotificationManager).
 * Pause events are passed on to analytics and the social platform. Everything is static, so
 * other code reaches it as TransportLayer.AdManager and so on; a scene load builds it anew.
 */
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public class TransportLayer : MonoBehaviour
    {
        public static TransportLayer Instance;

        public static IAdManager AdManager;
        public static ISocialPlatformManager SocialPlatformManager;
        internal static IRatingSystem RatingSystem;
        public static IAnalyticManager AnalyticManager;
        public static IAppTrackingManager AppTrackingManager;
        public static INotificationManager NotificationManager;

        public static MoPubAdManagerConfig MoPubAdManagerConfig;
        public static UnityAdsManagerConfig UnityAdsManagerConfig;
        public static AppTrackingManagerConfig AppTrackingManagerConfig;

        public MoPubAdManagerConfig moPubAdManagerConfig;
        public UnityAdsManagerConfig unityAdsManagerConfig;
        public NotificationManagerConfig notificationManagerConfig;
        public AppTrackingManagerConfig appTrackingManagerConfig;
        public RatingSystemConfig ratingSystemConfig;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;

            MoPubAdManagerConfig = moPubAdManagerConfig;
            UnityAdsManagerConfig = unityAdsManagerConfig;
            AppTrackingManagerConfig = appTrackingManagerConfig;

            AnalyticManager = new Production.AnalyticManager();
            AnalyticManager.Initialize();
            AnalyticManager.EnableAnalytics();

            SocialPlatformManager = new Production.SocialPlatformManager();
            SocialPlatformManager.Initialize();

            RatingSystem = new Production.RatingSystem(ratingSystemConfig);

            AppTrackingManager = new Production.AppTrackingManager();
            AppTrackingManager.Initialize(appTrackingManagerConfig);

            AdManager = new Production.AdManager();
            AdManager.InitializeMoPub(this, moPubAdManagerConfig);
            AdManager.InitializeUnityAds(this, unityAdsManagerConfig);
            AdManager.SetMopubStatus(true);
            AdManager.SetUnityAdsStatus(true);
            AdManager.ReportApplicationOpen();

            SessionCounter.CountSession();
        }

        public void InitializeNotificationManager()
        {
            if (NotificationManager == null)
            {
                NotificationManager = new Production.NotificationManager();
                NotificationManager.Initialize(notificationManagerConfig);
            }
        }

        private void OnApplicationPause(bool paused)
        {
            AnalyticManager.OnApplicationPause(paused);
            SocialPlatformManager.OnApplicationPause(paused);
        }
    }
}

/*
 * Wraps the Facebook SDK for app activation and app-event logging. Initialize and resume both call
 * FB.Init with InitCallback when the SDK is not up yet, or FB.ActivateApp when it is, so
 * activation happens on first start and on each resume. Events are logged only while
 * FB.IsInitialized. Otherwise a warning is written and the event is lost.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.TransportLayer.Production
{
    public class FacebookAnalyticsHandler
    {
        public FacebookAnalyticsHandler()
        {

        }

        public void Initialize()
        {
            if (!FB.IsInitialized)
            {
                FB.Init(InitCallback);
            }
            else
            {
                FB.ActivateApp();
            }
        }

        /// <summary>
        /// Runs once FB.Init finishes, and attempts activation only if the init succeeded.
        /// </summary>
        void InitCallback()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                Debug.LogWarning("Failed to Initialize the Facebook SDK");
            }
        }

        public void SendEvent(string eventName)
        {
            if (FB.IsInitialized)
            {
                FB.LogAppEvent(eventName);
            }
            else
                Debug.LogWarning("Facebook Analytics not initialized");
        }

        /// <summary>
        /// value is optional; with the null default, the event is logged with its parameters but no
        /// value.
        /// </summary>
        public void SendEvent(string label, Dictionary<string, object> parameters, float? value = null)
        {
            if (FB.IsInitialized)
            {
                FB.LogAppEvent(label, value, parameters);
            }
            else
                Debug.LogWarning("Facebook Analytics not initialized");
        }

        /// <summary>
        /// Only a resume (paused false) does anything; pausing is ignored.
        /// </summary>
        public void OnApplicationPause(bool paused)
        {
            if (!paused)
            {
                if (!FB.IsInitialized)
                {
                    FB.Init(InitCallback);
                }
                else
                {
                    FB.ActivateApp();
                }
            }
        }
    }

}

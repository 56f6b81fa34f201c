/*
 * Fans analytics calls out to GameAnalytics, Facebook and Firebase handlers held in static fields,
 * so every AnalyticManager instance shares the same three handlers. Every send or set method does
 * nothing unless both Initialize and EnableAnalytics have been called. isEnabled starts false, so
 * Initialize alone still leaves every call dropped. Each overload picks its own targets: bare
 * events go to the platforms passed in, the float overload goes only to GameAnalytics, and
 * dictionary events go to Firebase and Facebook. Custom dimensions, user properties and pause
 * notices each go to a single handler.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.TransportLayer.Production
{
    public class AnalyticManager : IAnalyticManager
    {
        /// <summary>
        /// These are static and created at type load, so they outlive any manager instance. Being
        /// public, they can also be called directly, which skips the enable and initialize gate
        /// below.
        /// </summary>
        public static GameAnalyticsHandler gameAnalyticsHandler = new GameAnalyticsHandler();
        public static FirebaseAnalyticsHandler firebaseAnalyticsHandler = new FirebaseAnalyticsHandler();
        public static FacebookAnalyticsHandler facebookAnalyticsHandler = new FacebookAnalyticsHandler();       

        bool isEnabled;
        bool isInitialized;
        /// <summary>
        /// Starts all three handlers in turn and marks the manager initialized at once. Firebase's
        /// dependency check finishes later, so until it does the Firebase handler drops its own
        /// events even though this flag is already true.
        /// </summary>
        public void Initialize()
        {
            gameAnalyticsHandler.Initialize();
            facebookAnalyticsHandler.Initialize();
            firebaseAnalyticsHandler.Initialize();
            isInitialized = true;
        }      

        public bool IsInitialized()
        {
            return isInitialized;
        }

        #region Logging
        public void EnableAnalytics()
        {
            isEnabled = true;
        }

        public void DisableAnalytics()
        {
            isEnabled = false;
        }

        public bool IsEnabled()
        {
            return isEnabled;
        }
        #endregion

        #region Send Event
        /// <summary>
        /// Sends a bare event to each listed platform in order. A platform listed twice gets the
        /// event twice, an empty list sends nothing, and any value other than the three known
        /// platforms is skipped.
        /// </summary>
        public void SendEvent(string eventName, params AnalyticPlatform[] platforms)
        {
            if (isEnabled && isInitialized)
            {
                foreach (AnalyticPlatform platform in platforms)
                {
                    if (platform == AnalyticPlatform.GameAnalytics)
                    {
                        gameAnalyticsHandler.SendEvent(eventName);
                    }
                    else if (platform == AnalyticPlatform.Facebook)
                    {
                        facebookAnalyticsHandler.SendEvent(eventName);
                    }
                    else if (platform == AnalyticPlatform.Firebase)
                    {
                        firebaseAnalyticsHandler.SendEvent(eventName);
                    }
                }
            }
        }

        /// <summary>
        /// Events carrying a float value through this overload reach GameAnalytics only.
        /// </summary>
        public void SendEvent(string eventName, float value)
        {
            if (isEnabled && isInitialized)
            {
                gameAnalyticsHandler.SendEvent(eventName, value);
            }
        }
        /// <summary>
        /// Firebase appends value as an extra parameter named Value, while Facebook passes it as
        /// the event's value to FB.LogAppEvent.
        /// </summary>
        public void SendEvent(string label, Dictionary<string, object> parameters, float value)
        {
            if (isEnabled && isInitialized)
            {
                firebaseAnalyticsHandler.SendEvent(label, parameters, value);
                facebookAnalyticsHandler.SendEvent(label, parameters, value);
            }
        }
        public void SendEvent(string label, Dictionary<string, object> parameters)
        {
            if (isEnabled && isInitialized)
            {
                firebaseAnalyticsHandler.SendEvent(label, parameters);
                facebookAnalyticsHandler.SendEvent(label, parameters);
            }
        }
        #endregion

        #region Custom Dimension
        /// <summary>
        /// Only Firebase takes this labelled dimension, which it stores as a user property. The 01
        /// to 03 variants below set GameAnalytics dimension slots instead.
        /// </summary>
        public void SetCustomDimension(string label, int value, Dictionary<string, int> dimension)
        {
            if (isEnabled && isInitialized)
            {
                firebaseAnalyticsHandler.SetCustomDimension(label, value, dimension);
            }
        }

        public void SetCustomDimension01(int value, Dictionary<string, int> dimension)
        {
            if (isEnabled && isInitialized)
            {
                gameAnalyticsHandler.SetCustomDimension01(value, dimension);
            }
        }

        public void SetCustomDimension02(int value, Dictionary<string, int> dimension)
        {
            if (isEnabled && isInitialized)
            {
                gameAnalyticsHandler.SetCustomDimension02(value, dimension);
            }
        }

        public void SetCustomDimension03(int value, Dictionary<string, int> dimension)
        {
            if (isEnabled && isInitialized)
            {
                gameAnalyticsHandler.SetCustomDimension03(value, dimension);
            }
        }
        #endregion

        #region User Property
        /// <summary>
        /// The Firebase handler first maps value to a threshold from valueList before storing it.
        /// The string overload below stores its value as given.
        /// </summary>
        public void SetUserProperty(string propertyLabel, int value, List<int> valueList)
        {
            if (isEnabled && isInitialized)
            {
                firebaseAnalyticsHandler.SetUserProperty(propertyLabel, value, valueList);
            }
        }

        public void SetUserProperty(string propertyLabel, string value)
        {
            if (isEnabled && isInitialized)
            {
                firebaseAnalyticsHandler.SetUserProperty(propertyLabel, value);
            }
        }
        #endregion

        #region Application State
        /// <summary>
        /// Forwarded only to Facebook, which reactivates or reinitializes its SDK on resume. While
        /// analytics is disabled, resumes are not passed on.
        /// </summary>
        public void OnApplicationPause(bool paused)
        {
            if (isEnabled && isInitialized)
            {
                facebookAnalyticsHandler.OnApplicationPause(paused);
            }
        }
        #endregion
    }
}

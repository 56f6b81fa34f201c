/*
 * Analytics contract: Initialize once and turn analytics on or off with EnableAnalytics and
 * DisableAnalytics. Events are sent by name, optionally with a float value, a parameter
 * dictionary, or a list of target AnalyticPlatform values. Custom dimensions and user properties
 * each take a value along with a dictionary or list.
 */
using System.Collections.Generic;

namespace DalraVo.TransportLayer
{
    public interface IAnalyticManager
    {
        void Initialize();
        bool IsInitialized();
        void EnableAnalytics();
        void DisableAnalytics();
        bool IsEnabled();
        /// <summary>
        /// Because of params, callers may pass zero or more platforms.
        /// </summary>
        void SendEvent(string eventName, params AnalyticPlatform[] platforms);
        void SendEvent(string eventName, float value);
        void SendEvent(string label, Dictionary<string, object>parameters);
        void SendEvent(string label, Dictionary<string, object>parameters, float value);
        void SetCustomDimension(string label, int value, Dictionary<string, int> dimension);
        void SetCustomDimension01(int value, Dictionary<string, int> dimension);
        void SetCustomDimension02(int value, Dictionary<string, int> dimension);
        void SetCustomDimension03(int value, Dictionary<string, int> dimension);
        void SetUserProperty(string propertyLabel, int value, List<int> valueList);
        void SetUserProperty(string propertyLabel, string value);
        void OnApplicationPause(bool paused);
    }
}

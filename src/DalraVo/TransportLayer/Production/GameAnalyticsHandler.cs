/*
 * Creates the GameAnalytics GameObject and initializes the SDK, then forwards design events and
 * custom dimensions to it. Initialize must run first, because the send methods call the
 * GameAnalytics statics with no readiness check of their own. The three custom-dimension methods
 * share one bucketing rule and differ only in which GameAnalytics dimension slot they set.
 */
using UnityEngine;
using GameAnalyticsSDK;
using System.Collections.Generic;
using System.Linq;

namespace DalraVo.TransportLayer.Production
{
    public class GameAnalyticsHandler
    {
        public GameAnalyticsHandler()
        {
        }

        public void Initialize()
        {
            // The component must exist in the scene before GameAnalytics.Initialize runs. Each
            // call makes a new object, so calling Initialize twice creates two.
            CreateGameAnalyticsObject();
            GameAnalytics.Initialize();
        }

        void CreateGameAnalyticsObject()
        {
            GameObject gameAnalyticsObj = new GameObject("GameAnalytics");
            gameAnalyticsObj.AddComponent<GameAnalytics>();
        }

        public void SendEvent(string eventName)
        {
            GameAnalytics.NewDesignEvent(eventName);
        }

        public void SendEvent(string eventName, float value)
        {
            GameAnalytics.NewDesignEvent(eventName, value);
        }

        /// <summary>
        /// Sets slot 01 to the key of the highest threshold that value reaches, so values must
        /// ascend in the dictionary's enumeration order. With {casual:0, regular:5, core:20}, value
        /// 7 sets "regular", value 25 sets "core", and a value below 0 leaves the dimension
        /// unchanged. An empty dictionary throws at ElementAt(-1).
        /// </summary>
        public void SetCustomDimension01(int value, Dictionary<string, int> dimension)
        {
            if (value >= dimension.Values.ElementAt(dimension.Count - 1))
            {
                GameAnalytics.SetCustomDimension01(dimension.Keys.ElementAt(dimension.Count - 1));
            }
            else
            {
                for (int i = 0; i < dimension.Count; i++)
                {
                    if (value < dimension.Values.ElementAt(i))
                    {
                        if (i > 0)
                        {
                            GameAnalytics.SetCustomDimension01(dimension.Keys.ElementAt(i - 1));
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Same bucketing as SetCustomDimension01, applied to slot 02.
        /// </summary>
        public void SetCustomDimension02(int value, Dictionary<string, int> dimension)
        {
            if (value >= dimension.Values.ElementAt(dimension.Count - 1))
            {
                GameAnalytics.SetCustomDimension02(dimension.Keys.ElementAt(dimension.Count - 1));
            }
            else
            {
                for (int i = 0; i < dimension.Count; i++)
                {
                    if (value < dimension.Values.ElementAt(i))
                    {
                        if (i > 0)
                        {
                            GameAnalytics.SetCustomDimension02(dimension.Keys.ElementAt(i - 1));
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Same bucketing again, applied to slot 03.
        /// </summary>
        public void SetCustomDimension03(int value, Dictionary<string, int> dimension)
        {
            if (value >= dimension.Values.ElementAt(dimension.Count - 1))
            {
                GameAnalytics.SetCustomDimension03(dimension.Keys.ElementAt(dimension.Count - 1));
            }
            else
            {
                for (int i = 0; i < dimension.Count; i++)
                {
                    if (value < dimension.Values.ElementAt(i))
                    {
                        if (i > 0)
                        {
                            GameAnalytics.SetCustomDimension03(dimension.Keys.ElementAt(i - 1));
                        }
                        break;
                    }
                }
            }
        }
    }
}

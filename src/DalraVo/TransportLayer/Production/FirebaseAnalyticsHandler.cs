/*
 * Sends events and user properties to Firebase Analytics once Firebase reports its dependencies
 * available. Initialize starts an asynchronous dependency check whose continuation sets
 * _initialized. Every logging method checks that flag, so calls made before the check completes
 * are dropped without warning. Dictionary events are converted into Firebase Parameter arrays by
 * value type. The bucketing methods turn a raw number into a label taken from an ascending list or
 * dictionary of thresholds.
 */
using Firebase;
using Firebase.Analytics;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalraVo.TransportLayer.Production
{
    public class FirebaseAnalyticsHandler
    {
        /// <summary>
        /// Written from the ContinueWith continuation, which may run off the calling thread, and
        /// read by every send and set method.
        /// </summary>
        bool _initialized = false;

        public FirebaseAnalyticsHandler()
        {
        }

        public void Initialize()
        {
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
                DependencyStatus dependencyStatus = task.Result;
                // Only Available marks the handler ready. Any other status is logged and leaves
                // the handler off, so every later call is dropped.
                if (dependencyStatus == DependencyStatus.Available)
                {
                    _initialized = true;
                }
                else
                {
                    Debug.LogWarning(string.Format(
                  "Analytics - Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                    _initialized = false;
                }
            });
        }

        public void SendEvent(string eventName)
        {
            if (_initialized)
            {
                FirebaseAnalytics.LogEvent(eventName);
            }
        }

        public void SendEvent(string label, Dictionary<string, object> parameters, float value)
        {
            // Sized one slot larger than the dictionary so the float can go last as a parameter
            // named Value. For example, {"level":3} becomes [level=3L, Value=value].
            Parameter[] parameterArray = new Parameter[parameters.Count + 1];
            for (int i = 0; i < parameters.Count; i++)
            {
                // The exact runtime type decides the conversion: strings stay strings, float and
                // double become double, and int and long become long. A null value throws on
                // GetType. Any other type, such as bool or decimal, logs a warning and drops the
                // whole event.
                if (parameters.Values.ElementAt(i).GetType() == typeof(string))
                {
                    parameterArray[i] = new Parameter(parameters.Keys.ElementAt(i), parameters.Values.ElementAt(i) as string);
                }
                else if (parameters.Values.ElementAt(i).GetType() == typeof(float) || parameters.Values.ElementAt(i).GetType() == typeof(double))
                {
                    parameterArray[i] = new Parameter(parameters.Keys.ElementAt(i), System.Convert.ToDouble(parameters.Values.ElementAt(i)));
                }
                else if (parameters.Values.ElementAt(i).GetType() == typeof(int) || parameters.Values.ElementAt(i).GetType() == typeof(long))
                {
                    parameterArray[i] = new Parameter(parameters.Keys.ElementAt(i), System.Convert.ToInt64(parameters.Values.ElementAt(i)));
                }
                else
                {
                    Debug.LogWarning("Parameter type must be string, float, double, int or long.");
                    return;
                }
            }
            // The array is built before _initialized is checked, so conversion warnings appear
            // even when the event is then dropped.
            parameterArray[parameters.Count] = new Parameter("Value", value);
            if (_initialized)
            {
                FirebaseAnalytics.LogEvent(label, parameterArray);
            }
        }

        /// <summary>
        /// Same conversion as the overload above, but with no extra Value slot. An unsupported type
        /// here logs an error rather than a warning.
        /// </summary>
        public void SendEvent(string label, Dictionary<string, object> parameters)
        {
            Parameter[] parameterArray = new Parameter[parameters.Count];
            for (int i = 0; i < parameters.Count; i++)
            {
                if (parameters.Values.ElementAt(i).GetType() == typeof(string))
                {
                    parameterArray[i] = new Parameter(parameters.Keys.ElementAt(i), parameters.Values.ElementAt(i) as string);
                }
                else if (parameters.Values.ElementAt(i).GetType() == typeof(float) || parameters.Values.ElementAt(i).GetType() == typeof(double))
                {
                    parameterArray[i] = new Parameter(parameters.Keys.ElementAt(i), System.Convert.ToDouble(parameters.Values.ElementAt(i)));
                }
                else if (parameters.Values.ElementAt(i).GetType() == typeof(int) || parameters.Values.ElementAt(i).GetType() == typeof(long))
                {
                    parameterArray[i] = new Parameter(parameters.Keys.ElementAt(i), System.Convert.ToInt64(parameters.Values.ElementAt(i)));
                }
                else
                {
                    Debug.LogError("FirebaseAnalyticsHandler - SendEvent with Value - Parameter type must be string, float, double, int, long");
                    return;
                }
            }

            if (_initialized)
            {
                FirebaseAnalytics.LogEvent(label, parameterArray);
            }
        }

        /// <summary>
        /// Stores, as a string, the highest threshold in valueList that value reaches. valueList
        /// must be ascending and non-empty, since an empty list indexes -1 and throws. With
        /// [0,10,50], value 30 stores "10", value 60 stores "50", and value -5 stores nothing
        /// because it is below the first entry.
        /// </summary>
        public void SetUserProperty(string propertyLabel, int value, List<int> valueList)
        {
            if (value >= valueList[valueList.Count - 1])
            {
                if (_initialized)
                {
                    FirebaseAnalytics.SetUserProperty(propertyLabel, valueList[valueList.Count - 1].ToString());
                }
            }
            else
            {
                for (int i = 0; i < valueList.Count; i++)
                {
                    if (value < valueList[i])
                    {
                        if (_initialized && i > 0)
                        {
                            FirebaseAnalytics.SetUserProperty(propertyLabel, valueList[i - 1].ToString());
                        }
                        break;
                    }
                }
            }
        }

        public void SetUserProperty(string propertyLabel, string value)
        {
            if (_initialized)
            {
                FirebaseAnalytics.SetUserProperty(propertyLabel, value);
            }
        }

        /// <summary>
        /// Same bucketing as SetUserProperty, but over the dictionary's values in enumeration
        /// order, storing the matching key under label. For example, {low:0, mid:10, high:50} with
        /// value 30 stores "mid". The values must ascend in enumeration order, and an empty
        /// dictionary throws.
        /// </summary>
        public void SetCustomDimension(string label, int value, Dictionary<string, int> dimension)
        {
            if (value >= dimension.Values.ElementAt(dimension.Count - 1))
            {
                if (_initialized)
                {
                    FirebaseAnalytics.SetUserProperty(label, dimension.Keys.ElementAt(dimension.Count - 1));
                }
            }
            else
            {
                for (int i = 0; i < dimension.Count; i++)
                {
                    if (value < dimension.Values.ElementAt(i))
                    {
                        if (_initialized && i > 0)
                        {
                            FirebaseAnalytics.SetUserProperty(label, dimension.Keys.ElementAt(i - 1));
                        }
                        break;
                    }
                }
            }
        }
    }
}

// Stand-in for Firebase.Analytics: events and user properties are recorded in FirebaseAnalytics.Sent and logged.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public string Name { get; }
        public object Value { get; }
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }
        public override string ToString() => Name + "=" + System.Convert.ToString(Value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Nothing is sent to Google Analytics for Firebase, unlike the real class. Each call only
    /// appends a line to Sent, and user properties are also kept in UserProperties.
    /// </summary>
    public static class FirebaseAnalytics
    {
        public static readonly List<string> Sent = new List<string>();
        public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();

        public static void LogEvent(string name) { Record("event " + name); }
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Record("event " + name + " (" + string.Join(", ", parameters.Where(p => p != null)) + ")");
        }
        public static void SetUserProperty(string name, string property)
        {
            UserProperties[name] = property;
            Record("property " + name + "=" + property);
        }

        static void Record(string line)
        {
            Sent.Add(line);
            UnityEngine.Debug.Log("[Firebase] " + line);
        }
    }
}

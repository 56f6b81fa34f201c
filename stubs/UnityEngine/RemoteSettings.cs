// Stand-in for Unity's UnityEngine (RemoteSettings): no network, so no keys arrive: every getter answers its default and Updated is never raised.
namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;

        public static bool HasKey(string key) => false;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => defaultValue;
        public static bool GetBool(string key, bool defaultValue = false) => defaultValue;

        internal static void Reset() => Updated = null;
    }
}

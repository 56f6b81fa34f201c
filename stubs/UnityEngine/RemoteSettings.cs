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

        internal static void Reset() => Updated = null;
    }
}

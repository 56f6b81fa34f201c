// Stand-in for Unity's UnityEngine (application and device): Application (Android player, data folders, OpenURL logs, reachability), Screen, QualitySettings.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var h = logMessageReceived;
            if (h == null) return;
            try { h(condition, stackTrace, type); } catch (Exception) { }
        }

        // The game is built for Android; its Android-only branches just log through the AndroidJava stand-ins.
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string identifier => "com.hzsf.hcrjjsxd.game.vivo";
        public static int targetFrameRate { get; set; } = -1;

        // Host side: what internetReachability answers (default: Wi-Fi).
        public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static NetworkReachability internetReachability => Reachability;

        // GAME_DATA_DIR when set (tests use fresh folders), else a folder under the user's local application data.
        public static string persistentDataPath
        {
            get { string dir = PersistentDir(); Directory.CreateDirectory(dir); return dir; }
        }
        internal static string PersistentDir()
        {
            string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            return string.IsNullOrEmpty(dir) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DalraVo", "Snake") : dir;
        }
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static void OpenURL(string url) => Debug.Log($"Application.OpenURL: {url}");


        internal static void Reset()
        {
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
        }
    }

    public static class Screen
    {
        static Rect? s_SafeArea;
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static Rect safeArea => s_SafeArea ?? new Rect(0, 0, width, height);

        // Host side.
        public static void SetSafeArea(Rect area) => s_SafeArea = area;
        internal static void Reset() { width = 1080; height = 1920; s_SafeArea = null; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}

// Stand-in for MoreMountains.NiceVibrations: every vibration and haptic is logged and recorded in MMVibrationManager.Played.
using System.Collections.Generic;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Selection, Success, Warning, Failure, LightImpact }

    public static class MMVibrationManager
    {
        public static readonly List<string> Played = new List<string>();
        public static int Count => Played.Count;

        /// <summary>
        /// Only logs, where the real call prepares the iOS haptic generators.
        /// </summary>
        public static void iOSInitializeHaptics() { UnityEngine.Debug.Log("[NiceVibrations] haptics initialised"); }
        public static void Vibrate() { Record("Vibrate"); }
        public static void Haptic(HapticTypes type) { Record(type.ToString()); }

        static void Record(string what)
        {
            Played.Add(what);
            UnityEngine.Debug.Log("[NiceVibrations] " + what);
        }
    }
}

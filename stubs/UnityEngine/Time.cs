// Stand-in for Unity's UnityEngine (Time): simulated clock driven by the Host, 0.02 s a frame; timeScale scales game time, "realtime" follows the frames.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_UnscaledTime, s_Realtime, s_FixedAccumulator;
        internal static bool s_InFixedStep;
        static int s_FrameCount;

        public static float time => (float)s_Time;
        public static int frameCount => s_FrameCount;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = Host.FrameTime;
        public static float unscaledDeltaTime => Host.FrameTime;
        public static float deltaTime => s_InFixedStep ? fixedDeltaTime : Host.FrameTime * timeScale;

        // Host.FrameTime as an exact double, so long runs do not drift.
        internal static void Advance()
        {
            const double dt = 0.02;
            s_Time += dt * timeScale;
            s_UnscaledTime += dt;
            s_Realtime += dt;
            s_FrameCount++;
        }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_Realtime = s_FixedAccumulator = 0;
            s_InFixedStep = false;
            s_FrameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = Host.FrameTime;
        }
    }
}

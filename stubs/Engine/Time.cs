// Stand-in for Unity's UnityEngine.Time: simulated, deterministic time that Engine.Step advances by each
// frame's dt (time, deltaTime and timeSinceLevelLoad scaled by timeScale; the others unscaled).
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeValue;
        internal static double unscaledValue;
        internal static double realtimeValue;
        internal static double levelValue;
        private static float s_DeltaTime;
        private static float s_UnscaledDeltaTime;
        private static float s_TimeScale = 1f;

        public static float time
        {
            get { return (float)timeValue; }
        }

        public static float deltaTime
        {
            get { return s_DeltaTime; }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledValue; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_UnscaledDeltaTime; }
        }

        public static float realtimeSinceStartup
        {
            // Here this grows only by the simulated dt of each step, unlike Unity, where it
            // follows the real wall clock.
            get { return (float)realtimeValue; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)levelValue; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        // The number of the current (or last) frame; 0 before the first.
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            s_UnscaledDeltaTime = dt;
            // dt is used as given with no cap, unlike Unity, which limits deltaTime to
            // Time.maximumDeltaTime.
            s_DeltaTime = dt * s_TimeScale;
            timeValue += s_DeltaTime;
            unscaledValue += dt;
            realtimeValue += dt;
            levelValue += s_DeltaTime;
        }

        internal static void ResetLevel()
        {
            levelValue = 0;
        }

        internal static void Reset()
        {
            timeValue = 0;
            unscaledValue = 0;
            realtimeValue = 0;
            levelValue = 0;
            s_DeltaTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}

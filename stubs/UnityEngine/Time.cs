// Stand-in for Unity's UnityEngine.Time (simulated: 60 frames per second, fixed steps of 0.02 s of scaled time).
namespace UnityEngine
{
    public static class Time
    {
        internal static double now, fixedTime, real;
        internal static bool inFixedStep;
        static float delta, smooth;

        public static float time => (float)(inFixedStep ? fixedTime : now);
        public static float deltaTime => inFixedStep ? fixedDeltaTime : delta;
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime => smooth;
        public static float fixedDeltaTime => 0.02f;
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// This grows by exactly 1/60 s per Advance rather than by wall-clock time, and Reset
        /// leaves it unchanged. Unity reports real elapsed time here.
        /// </summary>
        public static float realtimeSinceStartup => (float)real;

        internal static void Reset()
        {
            now = fixedTime = 0;
            delta = unscaledDeltaTime = 0;
            smooth = 1 / 60f;
            timeScale = 1;
            inFixedStep = false;
        }

        internal static void Advance()
        {
            unscaledDeltaTime = 1 / 60f;
            delta = unscaledDeltaTime * timeScale;
            now += delta;
            real += unscaledDeltaTime;
            smooth += (delta - smooth) * 0.2f;
        }
    }
}

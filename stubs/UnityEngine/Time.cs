// Stands in for UnityEngine.Time: the loop's clocks; scaled time stops at timeScale 0.
namespace UnityEngine
{
    public static class Time
    {
        static double now, sinceLoad;
        public static float time { get { return (float)now; } }
        public static float timeSinceLevelLoad { get { return (float)sinceLoad; } internal set { sinceLoad = value; } }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float unscaled)
        {
            unscaledDeltaTime = unscaled;
            // Unlike Unity, no Time.maximumDeltaTime cap limits the step after a long frame.
            deltaTime = unscaled * timeScale;
            now += deltaTime;
            sinceLoad += deltaTime;
        }
        internal static void Reset()
        {
            now = sinceLoad = 0;
            deltaTime = unscaledDeltaTime = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }
}

// Stand-in for Unity's UnityEngine.Time: scaled and unscaled clocks advanced by StandIn.Frame.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Unlike Unity, this keeps the frame delta inside FixedUpdate instead of returning
        /// fixedDeltaTime.
        /// </summary>
        public static float deltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float unscaledDelta)
        {
            unscaledTime += unscaledDelta;
            deltaTime = unscaledDelta * timeScale;
            time += deltaTime;
        }

        internal static void ResetClock()
        {
            time = 0f;
            unscaledTime = 0f;
            deltaTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }
}

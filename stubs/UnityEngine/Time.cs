// Stand-in for UnityEngine.Time (the Unity engine is not available here): a fixed frame time
// from UnityStandIn.FrameTime, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Unlike Unity, which smooths this value over recent frames, this stub returns the plain
        /// deltaTime.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedTime { get { return time; } }
        public static float timeSinceLevelLoad { get { return time; } }
        public static float realtimeSinceStartup { get; private set; }
        public static double timeAsDouble { get { return time; } }
        public static int frameCount { get; private set; }
        public static int renderedFrameCount { get { return frameCount; } }
        public static float captureDeltaTime { get; set; }
        public static int captureFramerate { get; set; }

        internal static void ResetClock()
        {
            timeScale = 1f; deltaTime = 0f; unscaledDeltaTime = 0f; time = 0f; unscaledTime = 0f;
            realtimeSinceStartup = 0f; frameCount = 0;
        }

        internal static void Advance(float frameTime)
        {
            frameCount++;
            unscaledDeltaTime = frameTime;
            // The frame time is not capped at maximumDeltaTime here, unlike Unity's deltaTime.
            deltaTime = frameTime * timeScale;
            time += deltaTime;
            unscaledTime += frameTime;
            realtimeSinceStartup += frameTime;
        }
    }
}

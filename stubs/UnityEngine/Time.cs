// Plain stand-in for the Unity engine: UnityEngine.Time, advanced by FrameLoop.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; } = 0.02f;
        /// <summary>
        /// Always equals deltaTime, since this stub has no timeScale.
        /// </summary>
        public static float unscaledDeltaTime => deltaTime;
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            time = 0f;
            frameCount = 0;
            deltaTime = FrameLoop.DeltaTime;
        }

        internal static void Advance(float delta)
        {
            frameCount++;
            deltaTime = delta;
            time += deltaTime;
        }
    }
}

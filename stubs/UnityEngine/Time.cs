// Plain stand-in for the Unity engine: UnityEngine.Time, advanced by FrameLoop (PLAN.md "The Unity stand-in").
namespace UnityEngine
{
    public static class Time
    {
        private static float _timeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; } = 0.02f;
        public static float unscaledDeltaTime { get; private set; } = 0.02f;
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = value < 0f ? 0f : value;
        }

        internal static void Reset()
        {
            time = 0f;
            frameCount = 0;
            _timeScale = 1f;
            unscaledDeltaTime = FrameLoop.DeltaTime;
            deltaTime = FrameLoop.DeltaTime;
        }

        internal static void Advance(float delta)
        {
            frameCount++;
            unscaledDeltaTime = delta;
            deltaTime = delta * _timeScale;
            time += deltaTime;
        }
    }
}

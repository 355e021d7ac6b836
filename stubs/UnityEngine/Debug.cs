// Plain stand-in for the Unity engine: UnityEngine.Debug, writing to the console (PLAN.md "The Unity stand-in").
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object Gate = new object();

        private static void Write(string level, object message)
        {
            lock (Gate)
            {
                Console.Out.WriteLine(level == null ? $"{message}" : $"[{level}] {message}");
                Console.Out.Flush();
            }
        }

        public static void Log(object message) => Write(null, message);

        public static void Log(object message, Object context) => Write(null, message);

        public static void LogWarning(object message) => Write("Warning", message);

        public static void LogWarning(object message, Object context) => Write("Warning", message);

        public static void LogError(object message) => Write("Error", message);

        public static void LogError(object message, Object context) => Write("Error", message);

        public static void LogException(Exception exception) => Write("Exception", exception);

        public static void LogException(Exception exception, Object context) => Write("Exception", exception);

        public static void Assert(bool condition)
        {
            if (!condition) Write("Assert", "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) Write("Assert", message);
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }
    }
}

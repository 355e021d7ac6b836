// Plain stand-in for the Unity engine: UnityEngine.Debug, writing to the console.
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

        public static void LogWarning(object message) => Write("Warning", message);

        public static void LogError(object message) => Write("Error", message);

        public static void LogException(Exception exception) => Write("Exception", exception);

        /// <summary>
        /// The context is ignored; in Unity it links the console entry to that object.
        /// </summary>
        public static void LogException(Exception exception, Object context) => Write("Exception", exception);
    }
}

// Plain stand-in for the Unity engine: UnityEngine.Application.
// Paths live in the folder given to FrameLoop.Reset; version and product name come from FrameLoop settings.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Paths derive from the folder given to Reset, which creates the persistent and
    /// streaming-assets folders; platform and reachability are fixed here, unlike Unity, which
    /// reports the real ones.
    /// </summary>
    public static class Application
    {
        public static string version => FrameLoop.Version;
        public static string productName => FrameLoop.ProductName;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath { get; private set; } = "";
        public static string dataPath { get; private set; } = "";
        public static string streamingAssetsPath { get; private set; } = "";

        /// <summary>Folder Resources.Load reads from (dataPath/Resources).</summary>
        internal static string ResourcesPath => Path.Combine(dataPath, "Resources");

        internal static void Reset(string dataFolder)
        {
            var root = Path.GetFullPath(dataFolder);
            persistentDataPath = Path.Combine(root, "persistent");
            dataPath = Path.Combine(root, "Data");
            streamingAssetsPath = Path.Combine(dataPath, "StreamingAssets");
            Directory.CreateDirectory(persistentDataPath);
            Directory.CreateDirectory(streamingAssetsPath);
            runInBackground = false;
            targetFrameRate = -1;
        }

        /// <summary>
        /// Prints the URL here, while Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.Out.WriteLine($"[OpenURL] {url}");

        /// <summary>Asks the host to quit: it sees FrameLoop.QuitRequested and calls FrameLoop.Quit().</summary>
        public static void Quit() => FrameLoop.QuitRequested = true;
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        LinuxPlayer = 13,
        WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }
}

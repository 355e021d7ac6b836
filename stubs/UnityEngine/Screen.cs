// Plain stand-in for the Unity engine: UnityEngine.Screen with one resolution.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi => 96f;
        public static FullScreenMode fullScreenMode { get; set; }

        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        public static Resolution[] resolutions => new[] { currentResolution };

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            fullScreenMode = FullScreenMode.FullScreenWindow;
        }

        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            width = w;
            height = h;
            fullScreenMode = mode;
        }
    }

    /// <summary>Nothing is drawn, so a capture is a blank texture of the screen's size (a PNG file when saved).</summary>
    public static class ScreenCapture
    {
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height);

        public static void CaptureScreenshot(string filename) => System.IO.File.WriteAllBytes(filename, CaptureScreenshotAsTexture().EncodeToPNG());
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public enum FullScreenMode
    {
        FullScreenWindow,
        Windowed
    }
}

namespace UnityEngine.Device
{
    /// <summary>Imported under an alias only; UnityEngine.Screen holds the values.</summary>
    public static class Screen
    {
    }
}

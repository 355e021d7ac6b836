using System;
using System.Collections;
using System.IO;
using Dorvorio.Pres.Input;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Texture helpers: loading encoded image bytes, saving textures as PNG files and taking
    /// thumbnails of the screen.
    /// </summary>
    public static class ImageUtils
    {
        public const int ThumbnailWidth = 320;
        public const int ThumbnailHeight = 180;

        /// <summary>
        /// Size of the texture Unity leaves when LoadImage cannot read the bytes.
        /// </summary>
        private const int ErrorTextureSize = 8;

        /// <summary>
        /// A texture from PNG or JPEG bytes; unreadable bytes give Unity's error texture.
        /// </summary>
        public static Texture2D LoadTextureFromBytes(byte[] bytes)
        {
            var texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
            return texture;
        }

        public static bool IsErrorTexture(Texture2D texture)
        {
            return texture.width == ErrorTextureSize && texture.height == ErrorTextureSize;
        }

        /// <summary>
        /// Writes the texture as "{fileName}.png" in the folder, creating the folder if needed; characters
        /// a file name cannot hold (the slashes of a date) become "_".
        /// </summary>
        public static void SaveToDisk(Texture2D texture, string folder, string fileName)
        {
            Directory.CreateDirectory(folder);
            fileName = string.Join("_", fileName.Split(Path.GetInvalidFileNameChars()));
            File.WriteAllBytes(Path.Combine(folder, fileName + ".png"), texture.EncodeToPNG());
        }

        /// <summary>
        /// Captures the screen once the frame is rendered and hands a copy scaled to the given size
        /// to the callback.
        /// </summary>
        public static void TakeScreenshot(int width, int height, Action<Texture2D> onTaken)
        {
            InputHandler.Instance.StartCoroutine(CaptureAtEndOfFrame(width, height, onTaken));
        }

        private static IEnumerator CaptureAtEndOfFrame(int width, int height, Action<Texture2D> onTaken)
        {
            yield return new WaitForEndOfFrame();

            var screen = ScreenCapture.CaptureScreenshotAsTexture();
            var thumbnail = new Texture2D(width, height);
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    thumbnail.SetPixel(x, y, screen.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height));
                }
            }
            thumbnail.Apply();
            Object.Destroy(screen);

            onTaken?.Invoke(thumbnail);
        }
    }
}

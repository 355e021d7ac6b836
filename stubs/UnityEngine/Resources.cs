// Plain stand-in for the Unity engine: UnityEngine.Resources.
// Loads from Application.dataPath/Resources: null unless a file is there (path as given, or without its extension).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            // A path that includes the file's extension also loads here; Unity wants the extension
            // omitted and returns null otherwise.
            var file = Find(path);
            if (file == null) return null;
            var name = Path.GetFileNameWithoutExtension(file);
            var bytes = File.ReadAllBytes(file);
            if (typeof(Texture).IsAssignableFrom(systemTypeInstance) || systemTypeInstance == typeof(Sprite) || systemTypeInstance == typeof(Object))
            {
                var texture = new Texture2D(2, 2) { name = name };
                if (texture.LoadImage(bytes))
                {
                    return systemTypeInstance == typeof(Sprite)
                        ? Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f))
                        : texture;
                }
                if (systemTypeInstance != typeof(Object)) return null;
            }
            if (systemTypeInstance == typeof(Font)) return new Font(name);
            if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object)) return new TextAsset(bytes) { name = name };
            return null;
        }

        private static string Find(string path)
        {
            var root = Application.ResourcesPath;
            var exact = Path.Combine(root, path);
            if (File.Exists(exact)) return exact;
            var dir = Path.GetDirectoryName(exact);
            if (!Directory.Exists(dir)) return null;
            var stem = Path.GetFileName(path);
            return Directory.EnumerateFiles(dir).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem);
        }

        /// <summary>
        /// Frees nothing and is done at once, where Unity's unload runs asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }
}

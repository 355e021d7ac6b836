// Plain stand-in for the Unity engine: asset types (textures, sprites, materials, shaders, fonts, text assets,
// scriptable objects) as plain values holding what is set. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public enum FilterMode
    {
        Bilinear,
        Trilinear
    }

    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public sealed class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        /// <summary>
        /// The format and mip-chain arguments are ignored and pixels are always kept as Color
        /// values, whereas Unity allocates the texture in the given format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        /// <summary>The encoded image bytes last loaded (kept as they are; nothing is decoded but the PNG/JPEG size).</summary>
        internal byte[] EncodedData { get; private set; }

        private void Resize(int w, int h)
        {
            base.width = Math.Max(w, 0);
            base.height = Math.Max(h, 0);
            _pixels = new Color[base.width * base.height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = color;
        }

        /// <summary>The pixels of a block, row by row from its bottom-left corner.</summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (var j = 0; j < blockHeight; j++)
            for (var i = 0; i < blockWidth; i++)
                if (x + i < width && y + j < height) block[j * blockWidth + i] = _pixels[(y + j) * width + x + i];
            return block;
        }

        /// <summary>
        /// An array of the wrong length is copied only as far as it fits, whereas Unity rejects a
        /// colour array whose length does not match the texture.
        /// </summary>
        public void SetPixels(Color[] colors) => Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length));

        /// <summary>The colour at normalised coordinates (u, v), blended from the four nearest pixels.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            if (width == 0 || height == 0) return default;
            // Coordinates are clamped to the edge pixels, so a u or v outside 0 to 1 gives the
            // edge colour, whereas Unity applies the texture's wrap mode, which repeats by
            // default.
            float x = Mathf.Clamp(u * width - 0.5f, 0, width - 1), y = Mathf.Clamp(v * height - 0.5f, 0, height - 1);
            int x0 = (int)x, y0 = (int)y, x1 = Math.Min(x0 + 1, width - 1), y1 = Math.Min(y0 + 1, height - 1);
            var bottom = Color.Lerp(_pixels[y0 * width + x0], _pixels[y0 * width + x1], x - x0);
            var top = Color.Lerp(_pixels[y1 * width + x0], _pixels[y1 * width + x1], x - x0);
            return Color.Lerp(bottom, top, y - y0);
        }

        public void Apply()
        {
        }

        /// <summary>Takes the size from a PNG or JPEG header and keeps the bytes; false when they are neither.</summary>
        public bool LoadImage(byte[] data)
        {
            if (!ImageSize(data, out var w, out var h)) return false;
            // Only the size is read, so the pixels are left all zero rather than decoded as
            // Unity's LoadImage does. The kept bytes also make EncodeToPNG return them unchanged
            // even after later SetPixel or SetPixels calls, whereas Unity encodes the current
            // pixels.
            Resize(w, h);
            EncodedData = data;
            return true;
        }

        /// <summary>The loaded image bytes, or else the pixels encoded as an RGBA PNG (top row first).</summary>
        public byte[] EncodeToPNG() => EncodedData ?? EncodePng();

        private byte[] EncodePng()
        {
            var raw = new System.IO.MemoryStream();
            for (var y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (var x = 0; x < width; x++)
                {
                    var c = _pixels[y * width + x];
                    foreach (var v in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Math.Round(Mathf.Clamp01(v) * 255f));
                }
            }
            var idat = new System.IO.MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(idat, System.IO.Compression.CompressionLevel.Fastest, true)) raw.WriteTo(z);

            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(System.IO.Stream png, string type, byte[] data)
        {
            var length = new byte[4];
            BigEndian(length, 0, data.Length);
            png.Write(length);
            var body = new byte[4 + data.Length];
            System.Text.Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
            data.CopyTo(body, 4);
            png.Write(body);
            var crc = new byte[4];
            BigEndian(crc, 0, (int)Crc32(body));
            png.Write(crc);
        }

        private static uint Crc32(byte[] data)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in data)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return crc ^ 0xFFFFFFFFu;
        }

        private static void BigEndian(byte[] target, int offset, int value)
        {
            target[offset] = (byte)(value >> 24);
            target[offset + 1] = (byte)(value >> 16);
            target[offset + 2] = (byte)(value >> 8);
            target[offset + 3] = (byte)value;
        }

        private static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47)
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (var i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF)
                {
                    i++;
                    continue;
                }
                var marker = d[i + 1];
                var length = (d[i + 2] << 8) | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }

    public sealed class Shader : Object
    {
        private Shader()
        {
        }

        /// <summary>
        /// Any name gives a new shader here, while Unity's Shader.Find returns null when no shader
        /// of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            _properties = new Dictionary<string, object>(source._properties);
            name = source.name;
        }

        public Shader shader { get; set; }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public Vector2 mainTextureScale
        {
            get => _properties.TryGetValue("_MainTex_ST", out var v) ? (Vector2)v : Vector2.one;
            set => _properties["_MainTex_ST"] = value;
        }

        public Color GetColor(string property) => _properties.TryGetValue(property, out var v) && v is Color c ? c : Color.white;
        public void SetColor(string property, Color value) => _properties[property] = value;
        public float GetFloat(string property) => _properties.TryGetValue(property, out var v) && v is float f ? f : 0f;
        public void SetFloat(string property, float value) => _properties[property] = value;
        public Texture GetTexture(string property) => _properties.TryGetValue(property, out var v) ? v as Texture : null;
        public void SetTexture(string property, Texture value) => _properties[property] = value;
        public bool HasProperty(string property) => _properties.ContainsKey(property);

        internal override Object CloneAsset() => new Material(this);
    }

    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            _bytes = System.Text.Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text => System.Text.Encoding.UTF8.GetString(_bytes);

        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = "";
            return instance;
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        internal override Object CloneAsset()
        {
            var copy = CreateInstance(GetType());
            Cloner.CopyFields(this, copy, new Dictionary<Object, Object>(), 0);
            return copy;
        }
    }
}

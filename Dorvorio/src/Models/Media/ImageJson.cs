using System;
using Dorvorio.IO.Serialization;
using UnityEngine;

namespace Dorvorio.Models.Media
{
    /// <summary>
    /// JSON form of an image: its PNG bytes as Base64. No image is stored as null and read back as
    /// null.
    /// </summary>
    public class ImageJson : ISerializable<Texture2D>
    {
        public string Png;

        [Newtonsoft.Json.JsonIgnore] public bool HasData => !string.IsNullOrEmpty(Png);
        [Newtonsoft.Json.JsonIgnore] public byte[] ImageBytes => HasData ? Convert.FromBase64String(Png) : null;

        public ImageJson()
        {
        }

        public ImageJson(Texture2D source)
        {
            if (source != null)
                Png = Convert.ToBase64String(source.EncodeToPNG());
        }

        public Texture2D ToNiceObject()
        {
            if (string.IsNullOrEmpty(Png))
                return null;

            var texture = new Texture2D(2, 2);
            texture.LoadImage(Convert.FromBase64String(Png));
            return texture;
        }
    }
}

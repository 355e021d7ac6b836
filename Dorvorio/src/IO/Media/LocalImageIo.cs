/*
 * Decodes every file in a folder into textures, returning an empty list when the folder is missing
 * or empty and leaving out any file that LoadImage cannot decode.
 */
using UnityEngine;
using Dorvorio.IO.Media;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dorvorio.IO.Media
{
    public class LocalImageIo : IImageIo
    {
        public IList<Texture2D> Load(string source)
        {
            List<Texture2D> result = new List<Texture2D>();

            if (!Directory.Exists(source))
            {
                return result;
            }

            if (!Directory.GetFiles(source).Any())
            {
                return result;
            }

            foreach (var file in Directory.GetFiles(source))
            {
                byte[] imageBytes = File.ReadAllBytes(file);
                // The 2x2 size is only a starting size; LoadImage resizes the texture to the
                // decoded image.
                Texture2D texture = new Texture2D(2, 2);

                var loaded = texture.LoadImage(imageBytes);

                if (loaded)
                {
                    // The texture takes the bare file name, extension included, without the folder
                    // path.
                    texture.name = Path.GetFileName(file);
                    result.Add(texture);
                }
            }

            return result;
        }
    }
}

using System;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres
{
    /// <summary>
    /// The colours of a map object and the kind of material that shows them. Stripes use the first
    /// two colours; the other types the first.
    /// </summary>
    public class MaterialProperties
    {
        public Color[] Colors { get; }
        public MaterialType Type { get; }
        public Guid MapObjectContentId { get; set; }

        private Color MainColor => Colors.Length > 0 ? Colors[0] : Color.gray;
        private Color SecondColor => Colors.Length > 1 ? Colors[1] : MainColor;

        public MaterialProperties(Color[] colors, MaterialType type)
        {
            Colors = colors ?? Array.Empty<Color>();
            Type = type;
        }

        /// <summary>
        /// A new material for the type; surfaces build theirs from textures, so they get none here.
        /// </summary>
        public Material GetMaterial()
        {
            switch (Type)
            {
                case MaterialType.Solid:
                    return MaterialFactory.UnlitHighlightable(MainColor);
                case MaterialType.Stripes:
                    return MaterialFactory.UnlitStripedHighlightable(MainColor, SecondColor);
                case MaterialType.Icon:
                    return MaterialFactory.UnlitIcon();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes the colours into a material made for this type, and a contrast tint of the first
        /// colour into the contrast material of a solid or striped object.
        /// </summary>
        public void UpdateMaterial(Material material, Material contrastMaterial)
        {
            if (material != null)
            {
                switch (Type)
                {
                    case MaterialType.Solid:
                    case MaterialType.Icon:
                        material.SetColor("_mainColor", MainColor);
                        break;
                    case MaterialType.Stripes:
                        material.SetColor("_colorA", MainColor);
                        material.SetColor("_colorB", SecondColor);
                        break;
                }
            }

            if (contrastMaterial != null && (Type == MaterialType.Solid || Type == MaterialType.Stripes))
            {
                contrastMaterial.SetColor("_mainColor", MainColor.GetTintedContrastColor());
            }
        }
    }
}

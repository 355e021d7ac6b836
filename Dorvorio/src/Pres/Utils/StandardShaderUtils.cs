/*
 * Sets the Standard shader's _Mode, blend factors and depth-write flag for one of four rendering
 * modes. The mode number written is the enum's position, from 0 to 3.
 */
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Switches a Standard-shader material between its rendering modes by setting the blend
    /// properties the mode uses.
    /// </summary>
    public static class StandardShaderUtils
    {
        public enum BlendMode
        {
            Opaque,
            Cutout,
            Fade,
            Transparent
        }

        // UnityEngine.Rendering.BlendMode values: Zero 0, One 1, SrcAlpha 5, OneMinusSrcAlpha 10.
        private const float Zero = 0, One = 1, SrcAlpha = 5, OneMinusSrcAlpha = 10;

        public static void ChangeRenderMode(Material material, BlendMode blendMode)
        {
            material.SetFloat("_Mode", (float)blendMode);
            switch (blendMode)
            {
                case BlendMode.Opaque:
                case BlendMode.Cutout:
                    // Opaque and Cutout replace what is behind them (One, Zero) and write depth.
                    SetBlend(material, One, Zero, true);
                    break;
                case BlendMode.Fade:
                    // Fade multiplies the colour by source alpha, so the whole surface fades.
                    SetBlend(material, SrcAlpha, OneMinusSrcAlpha, false);
                    break;
                case BlendMode.Transparent:
                    // Transparent takes the source at One, which expects premultiplied colour.
                    // Both blended modes turn depth writing off.
                    SetBlend(material, One, OneMinusSrcAlpha, false);
                    break;
            }
        }

        private static void SetBlend(Material material, float source, float destination, bool writeDepth)
        {
            material.SetFloat("_SrcBlend", source);
            material.SetFloat("_DstBlend", destination);
            material.SetFloat("_ZWrite", writeDepth ? 1 : 0);
        }
    }
}

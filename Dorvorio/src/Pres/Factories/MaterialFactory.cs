/*
 * Builds a new Material from a shader found by name, sets its colours or textures, and returns it,
 * so each call yields a separate instance. Hydrocarbon-type strings go through a pipeline.
 * HcTypeToComponents splits the string and orders the parts gas, condensate, oil, then the rest.
 * HcTypeToComponentColors maps each part to a colour from the ColorManager singleton.
 * MaterialFromHcTypeComponentColors then picks a striped material for exactly two colours and a
 * plain one otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Pres.Utils;
using UnityEngine;

// ReSharper disable InconsistentNaming

namespace Dorvorio.Pres.Factories
{
    public static class MaterialFactory
    {
        private const float OutlineTint = 0.95f;

        /// <summary>
        /// Only _mainColor is set; every other shader property keeps its default.
        /// </summary>
        public static Material UnlitHighlightable(Color color)
        {
            var mat = MakeMaterial("Graphs/Dorvorio/DorvorioUberShaderUnlit");
            mat.SetColor("_mainColor", color);
            return mat;
        }

        public static Material UnlitStripedHighlightable(Color colorA, Color colorB)
        {
            var mat = MakeMaterial("Graphs/Dorvorio/DorvorioUberShaderStripedUnlit");
            mat.SetColor("_colorA", colorA);
            mat.SetColor("_colorB", colorB);
            return mat;
        }

        public static Material UnlitCircle()
        {
            var mat = MakeMaterial("Graphs/Dorvorio/DorvorioUberShaderCircleUnlit");
            return mat;
        }

        
        public static Material SurfaceObject2dMaterial(Texture2D heightMapTexture, Texture2D outlineTexture, Texture2D hillshadeTexture)
        {
            var mat = MakeMaterial("Shader Graphs/SurfaceHeight2D") ;
            // Without a height map the material is returned with no textures set, even when
            // outline or hillshade textures were passed.
            if (heightMapTexture != null)
            {
                // Setting filterMode changes the texture object itself, so any other user of the
                // same texture also sees trilinear filtering.
                heightMapTexture.filterMode = FilterMode.Trilinear;
                // The textures are passed on as they are. The height map and the hillshade get
                // trilinear filtering first; the outline keeps its own filter mode.
                mat.SetTexture("_HeightMap", heightMapTexture);
                if (hillshadeTexture != null)
                {
                    hillshadeTexture.filterMode = FilterMode.Trilinear;
                    mat.SetTexture("_HillshadeTexture", hillshadeTexture);                    
                }
                if (outlineTexture != null)
                {
                    mat.SetTexture("_OutlineTexture", outlineTexture);
                }
            }
            return mat;
        }

        public static Material UnlitIcon()
        {
            var mat = MakeMaterial("Graphs/Dorvorio/DorvorioUberShaderIconUnlit");
            return mat;
        }
        
        public static Material Standard()
        {
            return Standard(Color.white);
        }
        
        public static Material Standard(Color color)
        {
            return Standard(color, StandardShaderUtils.BlendMode.Opaque);
        }

        /// <summary>
        /// The render mode is switched through StandardShaderUtils first, and the colour is then
        /// applied through Material.color.
        /// </summary>
        public static Material Standard(Color color, StandardShaderUtils.BlendMode renderMode)
        {
            var mat = MakeMaterial("Standard");
            StandardShaderUtils.ChangeRenderMode(mat, renderMode);
            mat.color = color;
            return mat;
        }

        private static Material MakeMaterial(string shaderName)
        {
            // Shader.Find returns null when no shader of that name is available at run time, for
            // example one that is not included in the build.
            return new Material(Shader.Find(shaderName));
        }
        
        public static Material UnlitColor(Color color)
        {
            var mat = MakeMaterial("Universal Render Pipeline/Unlit");
            mat.color = color;
            return mat;
        }

        public static Material NewSpriteMaterial(Color color)
        {
            var mat = MakeMaterial("Sprites/Default");
            mat.color = color;
            return mat;
        }

        /// <summary>
        /// Extension on LineRenderer. Tile mode repeats the dotted texture along the line, and an X
        /// scale of 1/startWidth makes one tile span one line width. For example, a width of 0.5
        /// gives a scale of 2. A start width of zero gives an infinite scale.
        /// </summary>
        public static void AssignDottedLineRendererMaterial(this LineRenderer line, Color color)
        {
            var mat = MakeMaterial("Mobile/Particles/Additive");
            // The dotted texture comes from the UiManager's prefab container, so
            // UiManager.Instance must exist before this is called.
            mat.mainTexture = UiManager.Instance.PrefabContainer.ImageContainer.DottedLineRendererTex;
            line.material = mat;
            line.textureMode = LineTextureMode.Tile;
            line.SetColor(color);
            mat.mainTextureScale = new Vector2(1/line.startWidth, 1);
        }

        /// <summary>
        /// No hydrocarbon type is involved here; the given colour goes straight to
        /// UnlitHighlightable.
        /// </summary>
        public static Material OutlineMaterialFromHcType(Color fieldColor)
        {
            return UnlitHighlightable(fieldColor);
        }

        public static Material MaterialFromHcType(string hcType)
        {
            return MaterialFromHcTypeComponentColors(HcTypeToComponentColors(hcType));
        }

        private static Color HcTypeColor(string hcType)
            => ColorTools.ToUnityColor(Singleton<ColorManager>.Instance.GetHcTypeColor(hcType));
        
        public static Color[] HcTypeToComponentColors(string hcType)
            => HcTypeToComponents(hcType)
               .Select(HcTypeColor).ToArray();
        
        /// <summary>
        /// At least one colour is expected, because an empty array throws IndexOutOfRangeException
        /// at colors[0]. Exactly two colours give a striped material. One colour, or three or more,
        /// give a plain material in the first colour, so gas, condensate and oil together show only
        /// gas.
        /// </summary>
        public static Material MaterialFromHcTypeComponentColors(Color[] colors)
        {
            var mainColor = colors[0];
            if (colors.Length == 2)
            {
                var secondComponent = colors[1];
                return UnlitStripedHighlightable(mainColor, secondComponent);
            }

            return UnlitHighlightable(mainColor);
        }

        /// <summary>
        /// Example: "oil/gas" splits into ["oil","gas"], which is reordered to ["gas","oil"]. Those
        /// two colours then produce a striped material with gas as colour A.
        /// </summary>
        public static string[] HcTypeToComponents(string hcType)
        {
            return OrderedHcTypeComponents(
                SplitHcTypeToComponents(hcType));
        }
        
        /// <summary>
        /// A slash splits on every slash. Without one, "AND" splits into parts with empty entries
        /// dropped. With neither, the whole string is the single component. A null hcType throws at
        /// the first Contains call.
        /// </summary>
        public static string[] SplitHcTypeToComponents(string hcType)
        {
            var hcTypes = new[] { string.Empty };
            if (hcType.Contains("/"))
            {
                hcTypes = hcType.Split('/');
            }
            else if (hcType.Contains("AND"))
            {
                // The count of 2 leaves any further AND inside the second part, so "AANDBANDC"
                // gives "A" and "BANDC".
                hcTypes = hcType.Split(new[] {"AND"}, 2, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                hcTypes = new[] { hcType };
            }

            return hcTypes;
        }
        private static string[] OrderedHcTypeComponents(string[] hcTypes)
        {
            // Three fixed slots hold gas, condensate and oil in that order, compared
            // case-insensitively. A repeated name overwrites its slot, so duplicates collapse to
            // the last one seen. Unmatched parts keep their input order after the fixed slots.
            var colors = new List<string>(new string[3]);
            var otherColors = new List<string>();
            foreach (var component in hcTypes)
            {
                if (component.Equals("Gas", StringComparison.OrdinalIgnoreCase)) colors[0] = component;
                else if (component.Equals("Condensate", StringComparison.OrdinalIgnoreCase)) colors[1] = component;
                else if (component.Equals("Oil", StringComparison.OrdinalIgnoreCase)) colors[2] = component;
                else otherColors.Add(component);
            }

            // Unused slots are still null and are dropped before the other parts are appended.
            colors = colors.Where(c => !string.IsNullOrEmpty(c)).ToList();
            colors.AddRange(otherColors);

            // This second filter removes empty parts that came from the input itself. For example,
            // "oil/" gives ["oil",""] and ends as ["oil"].
            return colors.Where(c => !string.IsNullOrEmpty(c)).ToArray();
        }



        public static Material StylizedSurfaceMaterial()
        {
            return MakeMaterial("Graphs/Dorvorio/GeoSurfaceShader");
        }
    }
}

/*
 * Builds a striped material attribute. The stripe colour comes from the current theme's map style
 * through a selector supplied by the caller, and the second colour is transparent. The constructor
 * records the current theme and subscribes to theme changes, so each later ColorsFrom or
 * MaterialFrom call reads the newest theme. Both calls ignore the owner and the parameters.
 */
using Dorvorio.Pres.Attributes.Coloring;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using System;
using System.Collections.Generic;
using Dorvorio.Startup;
using UnityEngine;

namespace Dorvorio.Pres.Attributes
{
    public class ApaAreaStripedMaterialAttribute<TOwner> : IVisualizableAttribute<TOwner>
    {
        public string Name => "Striped";
        public string[] Params => null;
        /// <summary>
        /// Reports the fixed two-entry palette as the used colours. TryClearUsedColors does
        /// nothing, because no colours are collected per owner.
        /// </summary>
        public IEnumerable<INamedColor> UsedNamedColors => PossibleNamedColors;

        public bool UseUsedColors { get; }
        public IEnumerable<INamedColor> PossibleNamedColors { get; } = new List<INamedColor>
        {
            new NamedColor("Main", ApplicationSettings.Theme.UiStyle.UiActivePrimary),
            new NamedColor("Background", ApplicationSettings.Theme.UiStyle.UiDark)
        };

        private ITheme _theme;
        private readonly Func<IMapStyle, Color> _extractColor;

        /// <summary>
        /// extractColor picks the stripe colour from the active theme's map style.
        /// </summary>
        public ApaAreaStripedMaterialAttribute(Func<IMapStyle, Color> extractColor)
        {
            _extractColor = extractColor;
            _theme = ApplicationSettings.Theme;
            // The handler replaces _theme, so colours follow theme switches without rebuilding the
            // attribute. The static event keeps a reference to this instance.
            ApplicationSettings.OnSetTheme += OnThemeUpdated;
        }

        private void OnThemeUpdated(ITheme newTheme)
        {
            _theme = newTheme;
        }

        /// <summary>
        /// Index 0 is the themed stripe colour and index 1 is transparent, matching the two colours
        /// that MakeMaterial passes to the striped material.
        /// </summary>
        public Color[] ColorsFrom(TOwner owner, params string[] parameters)
            => new[] { ExtractColorFrom(_theme), Color.clear };

        private Color ExtractColorFrom(ITheme theme) => _extractColor(theme.MapStyle);

        public Material MaterialFrom(TOwner owner, params string[] parameters)
        {
            Color color = ExtractColorFrom(_theme);
            return MakeMaterial(color);
        }

        /// <summary>
        /// Always Stripes, whatever colours are passed.
        /// </summary>
        public MaterialType GetMaterialType(Color[] colors) => MaterialType.Stripes;
        public MaterialProperties GetMaterialProperties(TOwner owner, params string[] parameters)
        {
            Color[] colors = ColorsFrom(owner, parameters);
            MaterialType materialType = GetMaterialType(colors);
            return new MaterialProperties(colors, materialType);
        }

        private Material MakeMaterial(Color color) => Factories.MaterialFactory.UnlitStripedHighlightable(color, Color.clear);

        public void TryClearUsedColors() { }

    }
}

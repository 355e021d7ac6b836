/*
 * Base for attributes that extract a value from a map object, turn it into colors through a
 * palette and build a material or material properties from them. ColorsFrom is the shared path:
 * MaterialFrom and GetMaterialProperties both call it, and each call also records the value's
 * first color as a used named color. UsedNamedColors lists those recorded colors while
 * UseUsedColors is true, and otherwise every palette color; TryClearUsedColors empties the record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.Attributes.Coloring;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
    public abstract class VisualizableAttribute<TOwner, TValue> : IVisualizableAttribute<TOwner> {
        public string Name { get; }
        public string[] Params { get; private set; }
        public IEnumerable<INamedColor> PossibleNamedColors => _palette.NamedColors();
        public IEnumerable<INamedColor> UsedNamedColors {
            get {
                return UseUsedColors ? _usedColors : PossibleNamedColors;
            }
        }

        private readonly List<INamedColor> _usedColors = new List<INamedColor>();
        private readonly IPalette<TValue> _palette;

        protected abstract TValue ExtractValue(TOwner owner, params string[] parameters);
        protected abstract Material MakeMaterial(Color[] colors);

        public virtual bool UseUsedColors => true;

        protected VisualizableAttribute(string name, IPalette<TValue> palette) {
            Name = name;
            _palette = palette;
        }

        public Color[] ColorsFrom(TOwner owner, params string[] parameters) {
            var value = ExtractValue(owner, parameters);
            var colors = ValueToColors(value);
            // Records the value under its ToString text with its first color; null values and
            // empty color arrays are skipped.
            if ((value != null) && (colors != null) && colors.Any()) {
                TryAddUsedColor(new NamedColor(value.ToString(), colors.First()));
            }
            return colors;
        }
        public Material MaterialFrom(TOwner owner, params string[] parameters) {
            var colors = ColorsFrom(owner, parameters);
            return MakeMaterial(colors);
        }

        public virtual MaterialType GetMaterialType(Color[] colors) {
            return MaterialType.Solid;
        }

        public MaterialProperties GetMaterialProperties(TOwner owner, params string[] parameters) {
            var colors = ColorsFrom(owner, parameters);
            var materialType = GetMaterialType(colors);
            return new MaterialProperties(colors, materialType);
        }

        private Color[] ValueToColors(TValue value) {
            var paletteEntryKeys = ToColorPaletteEntryKeys(value);
            // No keys gives an empty array rather than a lookup; subclasses whose MakeMaterial
            // calls Single need exactly one key, as the default override gives.
            if (!paletteEntryKeys.Any()) { return new Color[0]; }
            return paletteEntryKeys.Select(_palette.ColorFor).ToArray();
        }

        protected virtual TValue[] ToColorPaletteEntryKeys(TValue value) {
            return new[] { value };
        }

        private void TryAddUsedColor(INamedColor color) {
            // Contains relies on the color's equality, so a repeated value adds only one entry as
            // far as that equality treats the entries as equal.
            if (!_usedColors.Contains(color)) {
                _usedColors.Add(color);
            }
        }

        public void TryClearUsedColors() {
            if (UseUsedColors) {
                _usedColors.Clear();
            }
        }
    }
}

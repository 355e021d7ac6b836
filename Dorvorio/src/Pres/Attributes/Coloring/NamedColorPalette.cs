/*
 * Looks up a color by name in a fixed set of named colors, ignoring case. When no name matches, it
 * falls back to a color that subclasses can choose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.Attributes.Coloring
{
    public abstract class NamedColorPalette : IPalette<string>
    {
        private readonly IEnumerable<INamedColor> _namedColors;

        protected NamedColorPalette(params INamedColor[] namedColors) : this(namedColors as IEnumerable<INamedColor>)
        {
        }
        
        protected NamedColorPalette(IEnumerable<INamedColor> namedColors)
        {
            _namedColors = namedColors;
        }

        public IEnumerable<INamedColor> NamedColors()
        {
            return _namedColors;
        }

        public Color ColorFor(string value)
        {
            var colorName = value;
            // The stored sequence is enumerated on each lookup and the first match wins; a null or
            // unknown name goes to ColorMissing, grey by default.
            return ( _namedColors.FirstOrDefault(x => NamesMatch(x, colorName)))?.Color ?? ColorMissing(_namedColors, colorName);
        }

        protected static bool NamesMatch(INamedColor namedColor, string name)
        {
            return namedColor.Name.Equals(name, StringComparison.OrdinalIgnoreCase);
        }

        protected virtual Color ColorMissing(IEnumerable<INamedColor> namedColors, string colorName)
        {
            return Color.grey;
        }
    }
}

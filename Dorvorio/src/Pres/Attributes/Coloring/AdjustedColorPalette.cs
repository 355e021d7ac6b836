/*
 * Wraps another string palette and forwards both the named-color list and each color lookup to it
 * unchanged, so it colors exactly as the wrapped palette does.
 */
using System.Collections.Generic;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.Attributes.Coloring {
    public class AdjustedColorPalette : IPalette<string> {
        private readonly IPalette<string> _wrapped;

        public AdjustedColorPalette(IPalette<string> wrapped) {
            _wrapped = wrapped;
        }

        public IEnumerable<INamedColor> NamedColors() {
            return _wrapped.NamedColors();
        }

        public Color ColorFor(string value) {
            return _wrapped.ColorFor(value);
        }
    }
}

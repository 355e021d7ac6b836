/*
 * Named-color palette built from the color section whose name is given, with a missing-color name
 * kept alongside it.
 */
using Dorvorio.Pres.Utils;

namespace Dorvorio.Pres.Attributes.Coloring {
    public class ColorSectionPalette : NamedColorPalette {
        private readonly string _missingColorName;
        
        public ColorSectionPalette(string colorSectionName, string missingColorName = "missing") : base(new ColorSection(colorSectionName)) {
            _missingColorName = missingColorName;
        }
    }
}

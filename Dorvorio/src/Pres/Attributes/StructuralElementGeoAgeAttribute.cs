/*
 * Colors a structural element by its Topography text, looked up in the "Structural elements" color
 * section through an AdjustedColorPalette wrapper that forwards lookups unchanged; the material is
 * unlit and highlightable.
 */
using System.Linq;
using Dorvorio.Pres.Attributes.Coloring;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.MapObjects;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
    public class StructuralElementGeoAgeAttribute : VisualizableAttribute<StructuralElement, string> {
        public StructuralElementGeoAgeAttribute() : base("Structural elements", new AdjustedColorPalette(new ColorSectionPalette("Structural elements", "missing"))) { }

        protected override string ExtractValue(StructuralElement owner, params string[] parameters) {
            return owner.Topography;
        }

        protected override Material MakeMaterial(Color[] colors) {
            return MaterialFactory.UnlitHighlightable(colors.Single());
        }
    }
}

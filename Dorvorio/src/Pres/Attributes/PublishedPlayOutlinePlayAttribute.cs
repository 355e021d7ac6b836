/*
 * Colors a published play outline by its Age string, shown as attribute "Age" and looked up in the
 * "Geologic timescale" color section, the same palette source the prospect play attribute uses;
 * the material is unlit and highlightable.
 */
using System.Linq;
using Dorvorio.Pres.Attributes.Coloring;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.MapObjects;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
    public class PublishedPlayOutlinePlayAttribute : VisualizableAttribute<PublishedPlayOutline, string> {
        public PublishedPlayOutlinePlayAttribute() : base("Age", new ColorSectionPalette("Geologic timescale", "Not set")) { }

        protected override string ExtractValue(PublishedPlayOutline owner, params string[] parameters) {
            return owner.Age;
        }

        protected override Material MakeMaterial(Color[] colors) {
            return MaterialFactory.UnlitHighlightable(colors.Single());
        }
    }
}

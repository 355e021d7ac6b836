/*
 * Colors a prospect by its play, cast to string and looked up in the "Geologic timescale" color
 * section with "Not set" as the missing-color name; the material takes the single resulting color.
 */
using System.Linq;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.MapObjects;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
    public class ProspectPlayAttribute : VisualizableAttribute<Prospect, string> {
        public ProspectPlayAttribute() : base("Play", new Coloring.ColorSectionPalette("Geologic timescale", "Not set")) { }

        protected override string ExtractValue(Prospect owner, params string[] parameters) {
            return (string)owner.Play;
        }

        protected override Material MakeMaterial(Color[] colors) {
            return MaterialFactory.UnlitHighlightable(colors.Single());
        }
    }
}

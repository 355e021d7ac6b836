/*
 * Colors a prospect by its recoverable volume on the 0 to 500 red-to-green palette.
 */
using System.Linq;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.MapObjects;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
    public class RecoverableVolumeAttribute : VisualizableAttribute<Prospect, double> {
        public RecoverableVolumeAttribute() : base("Recoverable Volume", new RecoverableVolumePalette()) { }

        protected override double ExtractValue(Prospect owner, params string[] parameters) {
            // The volume passes through float on its way to the double result, so it keeps only
            // float precision.
            return (float)owner.RecoverableVolume;
        }

        protected override Material MakeMaterial(Color[] colors) {
            return MaterialFactory.UnlitHighlightable(colors.Single());
        }
    }
}

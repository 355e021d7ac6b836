/*
 * Colors a wellbore icon by the average of its CpiLog's Phie values on the 0 to 1 heat map
 * palette.
 */
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.MapObjects;
using System.Linq;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
   public class WellborePorosityHeatMapAttribute : HeatMapAttribute<Wellbore, float> {
      public WellborePorosityHeatMapAttribute() : base("Porosity", new HeatMapPalette(), MaterialType.Icon) { }

      protected override float ExtractValue(Wellbore owner, params string[] parameters) {
         // A null wellbore or a log without Phie yields 0, the low end of the palette range.
         if (owner is null) return 0;
         if (!owner.CpiLog.LogContent.HasPhie) return 0;
         return owner.CpiLog.LogContent.Phie.Average();
      }

      protected override Material MakeMaterial(Color colors) {
         return MaterialFactory.UnlitColor(colors);
      }
   }
}

/*
 * Attribute set for wellbores: the porosity heat map and the currently-drilling indicator.
 */
using Dorvorio.Pres.MapObjects;

namespace Dorvorio.Pres.Attributes {
   public class WellboreAttributes : Attributes<Wellbore> {
      public WellboreAttributes() : base(
         new WellborePorosityHeatMapAttribute(),
         new WellboreCurrentlyDrillingAttribute()
      ) { }
   }
}

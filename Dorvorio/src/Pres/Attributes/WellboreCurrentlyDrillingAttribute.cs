/*
 * Marks wellbores that are currently drilling with a yellow icon material and leaves others with
 * the palette's clear color.
 */
using System.Linq;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.MapObjects;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
   public class WellboreCurrentlyDrillingAttribute : VisualizableAttribute<Wellbore, string> {
      public WellboreCurrentlyDrillingAttribute() : base("Is Currently Drilling", new WellboreCurrentlyDrillingPalette()) { }

      protected override string ExtractValue(Wellbore owner, params string[] parameters) {
         // A null wellbore matches the second arm and counts as not drilling, so the switch covers
         // every input.
         return owner switch {
            { IsCurrentlyDrilling: true } => "IsCurrentlyDrilling",
            { IsCurrentlyDrilling: false } or null => "IsNotCurrentlyDrilling"
         };
      }

      protected override Material MakeMaterial(Color[] colors) {
         return MaterialFactory.UnlitColor(colors.Single());
      }

      public override MaterialType GetMaterialType(Color[] colors) {
         return MaterialType.Icon;
      }
   }
}

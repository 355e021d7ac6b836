/*
 * Two-entry palette: currently drilling shows yellow, and not drilling shows Color.clear, which is
 * fully transparent.
 */
using Dorvorio.Pres.Attributes.Coloring;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
   public class WellboreCurrentlyDrillingPalette : NamedColorPalette {
      public WellboreCurrentlyDrillingPalette() : base(new Utils.NamedColor("IsCurrentlyDrilling", Color.yellow),
         new Utils.NamedColor("IsNotCurrentlyDrilling", Color.clear)) { }
   }
}

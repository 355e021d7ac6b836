/*
 * Fixed palette for phase names: production phases are green, initial phases yellow, and an empty
 * phase name black; extended variants share their base color.
 */
using Dorvorio.Pres.Attributes.Coloring;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
   public class PhasePalette : NamedColorPalette {
      public PhasePalette() : base(
         new Utils.NamedColor("PRODUCTION", Color.green),
         new Utils.NamedColor("PRODUCTION EXTENDED", Color.green),
         new Utils.NamedColor("INITIAL", Color.yellow),
         new Utils.NamedColor("INITIAL EXTENDED", Color.yellow),
         new Utils.NamedColor("", Color.black)
      ) { }
   }
}

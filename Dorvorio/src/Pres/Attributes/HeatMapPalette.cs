/*
 * Red-to-green palette over 0 to 1; ColorFor forwards to the base to implement IPalette<float>.
 */
using Dorvorio.Pres.Attributes.Coloring;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
   public class HeatMapPalette : InterpolatedColorPalette, IPalette<float> {
      public HeatMapPalette() : base(0, 1, Color.red, Color.green, 0.1f) { }

      new public Color ColorFor(float value) {
         return base.ColorFor(value);
      }
   }
}

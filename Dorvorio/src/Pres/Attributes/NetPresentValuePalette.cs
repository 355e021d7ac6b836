/*
 * Red-to-green interpolated palette whose range defaults to 0 through 100, adjustable per
 * instance.
 */
using Dorvorio.Pres.Attributes.Coloring;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
   public class NetPresentValuePalette : InterpolatedColorPalette {
      public NetPresentValuePalette(int min = 0, int max = 100) : base(min, max, Color.red, Color.green, 10) { }
   }
}

/*
 * Red-to-green interpolated palette spanning recoverable volumes from 0 to 500.
 */
using Dorvorio.Pres.Attributes.Coloring;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
   public class RecoverableVolumePalette : InterpolatedColorPalette {
      public RecoverableVolumePalette() : base(0, 500, Color.red, Color.green, 10) { }
   }
}

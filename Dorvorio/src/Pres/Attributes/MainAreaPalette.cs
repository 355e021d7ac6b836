/*
 * Fixed palette for the three main sea areas: Barents sea white, Norwegian sea blue, North sea
 * magenta.
 */
using Dorvorio.Pres.Attributes.Coloring;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
   public class MainAreaPalette : NamedColorPalette {
      public MainAreaPalette() : base(
         new Utils.NamedColor("Barents sea", Color.white),
         new Utils.NamedColor("Norwegian sea", Color.blue),
         new Utils.NamedColor("North sea", Color.magenta)
      ) { }
   }
}

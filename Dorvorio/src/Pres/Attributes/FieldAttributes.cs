/*
 * Attribute set for Field map objects, built with no visualizable attributes.
 */
using Dorvorio.Pres.MapObjects;

namespace Dorvorio.Pres.Attributes {
   public class FieldAttributes : Attributes<Field> {
      public FieldAttributes() : base() { }
   }
}

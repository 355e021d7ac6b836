/*
 * Attribute set for structural elements, holding only the topography-colored attribute.
 */
using Dorvorio.Pres.MapObjects;

namespace Dorvorio.Pres.Attributes {
   public class StructuralElementsAttributes : Attributes<StructuralElement> {
      public StructuralElementsAttributes() : base(
         new StructuralElementGeoAgeAttribute()
      ) { }
   }
}

/*
 * Attribute set for published play outlines, holding only the age attribute.
 */
using Dorvorio.Pres.MapObjects;

namespace Dorvorio.Pres.Attributes {
   public class PublishedPlaysAttributes : Attributes<PublishedPlayOutline> {
      public PublishedPlaysAttributes() : base(
         new PublishedPlayOutlinePlayAttribute()
      ) { }
   }
}

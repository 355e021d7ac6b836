/*
 * Attribute set for prospects, offering four attributes, among them prospect type, play and
 * recoverable volume.
 */
using Dorvorio.Pres.MapObjects;

namespace Dorvorio.Pres.Attributes {
   public class ProspectAttributes : Attributes<Prospect> {
      public ProspectAttributes() : base(
         new StatusAttribute(),
         new ProspectPlayAttribute(),
         new CrestTvdMslAttribute(),
         new RecoverableVolumeAttribute()
      ) { }
   }
}

/*
 * Licence attribute set of five drill-status attributes; each takes a display name and the drill
 * status it tests, so "Recent discoveries" colors licences having "Well with discovery".
 */
using Dorvorio.Pres.MapObjects;

namespace Dorvorio.Pres.Attributes {
   public class LicenceAttributes : Attributes<Licence> {
      public LicenceAttributes() : base(
         new LicenceDrillStatusAttribute("To be drilled", "To be drilled"),
         new LicenceDrillStatusAttribute("Recent discoveries", "Well with discovery"),
         new LicenceDrillStatusAttribute("Dry well with shows", "Dry well with shows"),
         new LicenceDrillStatusAttribute("To be relinquished", "To be relinquished"),
         new LicenceDrillStatusAttribute("Recent dry wells", "Dry well")
      ) { }
   }
}

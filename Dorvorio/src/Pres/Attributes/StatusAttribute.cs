/*
 * Colors a prospect by its type, looked up in the "Prospect status" color section.
 */
using System.Linq;
using Dorvorio.Pres.Attributes.Coloring;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.MapObjects;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
   public class StatusAttribute : VisualizableAttribute<Prospect, string> {
      public StatusAttribute() : base(
         "Prospect type",
         new ColorSectionPalette("Prospect status", "missing")
      ) { }

      protected override string ExtractValue(Prospect owner, params string[] parameters) {
         // Normalizes the type text before lookup: "Discovery" becomes "Drilled Prospects", and
         // empty, "Not Set" or "NotSet" become "missing", the missing-color name given to the
         // palette.
         var status = owner.Type.ToString();
         if (status.Equals("Discovery")) status = "Drilled Prospects";
         if (status.Equals(string.Empty) || status.Equals("Not Set") || status.Equals("NotSet")) status = "missing";
         return status;
      }

      protected override Material MakeMaterial(Color[] colors) {
         return MaterialFactory.UnlitHighlightable(colors.Single());
      }
   }
}

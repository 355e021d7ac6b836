/*
 * Colors a licence by the status of its latest-expiring drilling-decision task, where any of three
 * task types counts, using the decision-to-drill palette.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.MapObjects;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
   public class LicenceDecisionToDrillStatusAttribute : VisualizableAttribute<Licence, string> {
      public LicenceDecisionToDrillStatusAttribute() : base("Decision to Drill Status", new DecisionToDrillStatusPalette()) { }

      protected override string ExtractValue(Licence owner, params string[] parameters) {
         var hasTaskOfDecisionToDrillType = HasTaskOfType(owner.Tasks.Select(x => x.TaskType).ToList());

         // HasTaskOfType tests the same three lowercased types as the filter below, so once past
         // this check Last has at least one task to pick; licences without such a task show
         // "Missing".
         if (!(owner.Tasks.Any() && hasTaskOfDecisionToDrillType) ) {
            return "Missing";
         }

         // Tasks of all three types compete together: ordering by ExpiryDate and taking Last
         // returns the status of whichever expires latest.
         return owner.Tasks.Where(x => x.TaskType.ToLower() == "decision to drill" || x.TaskType.ToLower() == "drill exploration well" || x.TaskType.ToLower() == "drill firm exploration well").OrderBy(x => x.ExpiryDate).Last().TaskStatus;
      }

      protected override Material MakeMaterial(Color[] colors) {
         return MaterialFactory.UnlitHighlightable(colors.Single());
      }

      private bool HasTaskOfType(List<string> types) {
         foreach (var taskType in types) {
            if (taskType.ToLower().Equals("decision to drill") ||
                taskType.ToLower().Equals("drill exploration well") ||
                taskType.ToLower().Equals("drill firm exploration well")) {
               return true;
            }
         }
         return false;
      }      
   }
}

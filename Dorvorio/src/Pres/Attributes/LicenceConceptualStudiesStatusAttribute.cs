/*
 * Colors a licence by the status of its conceptual-studies task, looked up in the
 * decision-to-drill palette.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.MapObjects;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
    public class LicenceConceptualStudiesStatusAttribute : VisualizableAttribute<Licence, string> {
        public LicenceConceptualStudiesStatusAttribute() : base("Conceptual Studies Status", new DecisionToDrillStatusPalette()) { }

        protected override string ExtractValue(Licence owner, params string[] parameters) {
            // Task types are compared lowercased, so "Conceptual Studies" and "conceptual studies"
            // both count.
            var hasTaskOfDecisionToDrillType = HasTaskOfType(owner.Tasks.Select(x => x.TaskType).ToList());

            // Returning "Missing" here guarantees the filter below finds at least one task, so
            // Last never runs on an empty sequence.
            if (!(owner.Tasks.Any() && hasTaskOfDecisionToDrillType) ) {
                return "Missing";
            }

            // With several conceptual-studies tasks, ordering by ExpiryDate and taking Last picks
            // the latest-expiring one; of two tasks, the one expiring later supplies the status.
            return owner.Tasks.Where(x => x.TaskType.ToLower() == "conceptual studies"
            ).OrderBy(x => x.ExpiryDate).Last().TaskStatus;
        }

        private bool HasTaskOfType(List<string> types) {
            foreach (var taskType in types) {
                if (taskType.ToLower().Equals("conceptual studies")) {
                    return true;
                }
            }
            return false;
        }

        protected override Material MakeMaterial(Color[] colors) {
            return MaterialFactory.UnlitHighlightable(colors.Single());
        }
    }
}

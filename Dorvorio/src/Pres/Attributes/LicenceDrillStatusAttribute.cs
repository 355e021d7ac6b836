/*
 * Colors a licence by whether it carries one particular drill status, fixed per instance;
 * LicenceAttributes builds one instance per status.
 */
using System.Linq;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.MapObjects;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
    public class LicenceDrillStatusAttribute : VisualizableAttribute<Licence, string> {
        /// <summary>
        /// Status this instance tests for; it also decides which palette key is returned.
        /// </summary>
        private string _status;

        public LicenceDrillStatusAttribute(string name, string status) : base(name, new LicenceDrillStatusPalette()) {
            _status = status;
        }

        protected override string ExtractValue(Licence owner, params string[] parameters) {
            var color = "";
            // Maps the configured status to a palette key; the English statuses map to themselves,
            // three other labels map to different keys, and anything else maps to "missing".
            switch (_status) {
                case "Boret tørr" :
                    color = "Recent dry well";
                    break;
                case "Skal bores" :
                    color = "To be drilled";
                    break;
                case "Boret funn" :
                    color = "Recent discovery";
                    break;
                case "To be relinquished":
                    color = "To be relinquished";
                    break;
                case "Dry well" :
                    color = "Dry well";
                    break;
                case "Well with discovery":
                    color = "Well with discovery";
                    break;
                case "Dry well with shows":
                    color = "Dry well with shows";
                    break;
                case "To be drilled":
                    color = "To be drilled";
                    break;
                default:
                    color = "missing";
                    break;
            }
            // The membership check runs after the mapping and overrides it: a licence whose
            // DrillStatuses lack an exact match for _status gets "missing" whatever key was
            // chosen.
            if (!owner.DrillStatuses.Any(x => x.Equals(_status))) {
                return "missing";
            }
            return color;
        }

        protected override Material MakeMaterial(Color[] colors) {
            return MaterialFactory.UnlitHighlightable(colors.Single());
        }
    }
}

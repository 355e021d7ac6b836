/*
 * Fixed palette mapping current-activity status texts to map colors: producing and active states
 * are green; approvals, suspensions, appraisal and construction are yellow; ceased, shut-down,
 * shelved and inactive states are red.
 */
using Dorvorio.Pres.Attributes.Coloring;
using UnityEngine;

namespace Dorvorio.Pres.Attributes {
    public class CurrentActivityStatusPalette : NamedColorPalette {
        /// <summary>
        /// Several statuses appear in both mixed and upper case, and each spelling is a separate
        /// entry; "PRODUCTION SUSPENDED" is yellow while its longer "- POSSIBLE RESERVES REMAIN"
        /// form is red.
        /// </summary>
        public CurrentActivityStatusPalette() : base(
            new Utils.NamedColor("Approved for production", Color.yellow),
            new Utils.NamedColor("Producing", Color.green),
            new Utils.NamedColor("Shut down", Color.red),
            new Utils.NamedColor("PRODUCING", Color.green),
            new Utils.NamedColor("Production Ceaced", Color.red),
            new Utils.NamedColor("Post-cop", Color.red),
            new Utils.NamedColor("POST-COP", Color.red),
            new Utils.NamedColor("PRODUCTION SUSPENDED - POSSIBLE RESERVES REMAIN", Color.red),
            new Utils.NamedColor("PRODUCTION CEASED", Color.red),
            new Utils.NamedColor("PRODUCTION CEASED - VENT CONSENT NEEDED", Color.red),
            new Utils.NamedColor("NO APPRAISAL", Color.red),
            new Utils.NamedColor("SHELVED", Color.red),
            new Utils.NamedColor("PRODUCTION SUSPENDED", Color.yellow),
            new Utils.NamedColor("UNDER APPRAIS - NO FDP", Color.yellow),
            new Utils.NamedColor("UNDER APPRAI-FUTURE FDP", Color.yellow),
            new Utils.NamedColor("CONSTRUCTION-FDP APPROV", Color.yellow),
            new Utils.NamedColor("INACTIVE", Color.red),
            new Utils.NamedColor("ACTIVE", Color.green)
        ) {}
    }
}

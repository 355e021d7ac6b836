/*
 * Maps a chronostratigraphic unit name to a colour. The name is normalised and looked up in the
 * chart table, ignoring case. Any name not found gets a colour hashed from its lower-case form, so
 * the same name always gets the same colour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    public static class StratigraphyExtensions
    {
        /// <summary>
        /// Colours of the International Chronostratigraphic Chart for the Phanerozoic systems and
        /// series; "Early"/"Late" read as "Lower"/"Upper".
        /// </summary>
        private static readonly Dictionary<string, Color32> ChartColors = new Dictionary<string, Color32>(StringComparer.OrdinalIgnoreCase)
        {
            { "Quaternary", new Color32(249, 249, 127, 255) }, { "Holocene", new Color32(254, 242, 236, 255) },
            { "Pleistocene", new Color32(255, 242, 174, 255) }, { "Neogene", new Color32(255, 230, 25, 255) },
            { "Pliocene", new Color32(255, 255, 153, 255) }, { "Miocene", new Color32(255, 255, 0, 255) },
            { "Paleogene", new Color32(253, 154, 82, 255) }, { "Oligocene", new Color32(253, 192, 122, 255) },
            { "Eocene", new Color32(253, 180, 108, 255) }, { "Paleocene", new Color32(253, 167, 95, 255) },
            { "Cretaceous", new Color32(127, 198, 78, 255) }, { "Upper Cretaceous", new Color32(166, 216, 74, 255) },
            { "Lower Cretaceous", new Color32(140, 205, 87, 255) }, { "Jurassic", new Color32(52, 178, 201, 255) },
            { "Upper Jurassic", new Color32(179, 227, 238, 255) }, { "Middle Jurassic", new Color32(128, 207, 216, 255) },
            { "Lower Jurassic", new Color32(66, 174, 208, 255) }, { "Triassic", new Color32(129, 43, 146, 255) },
            { "Upper Triassic", new Color32(189, 140, 195, 255) }, { "Middle Triassic", new Color32(177, 104, 177, 255) },
            { "Lower Triassic", new Color32(152, 57, 153, 255) }, { "Permian", new Color32(240, 64, 40, 255) },
            { "Lopingian", new Color32(251, 167, 148, 255) }, { "Guadalupian", new Color32(251, 116, 92, 255) },
            { "Cisuralian", new Color32(239, 88, 69, 255) }, { "Carboniferous", new Color32(103, 165, 153, 255) },
            { "Pennsylvanian", new Color32(153, 194, 181, 255) }, { "Mississippian", new Color32(103, 143, 102, 255) },
            { "Devonian", new Color32(203, 140, 55, 255) }, { "Upper Devonian", new Color32(241, 225, 157, 255) },
            { "Middle Devonian", new Color32(241, 200, 104, 255) }, { "Lower Devonian", new Color32(229, 172, 77, 255) },
            { "Silurian", new Color32(179, 225, 182, 255) }, { "Ordovician", new Color32(0, 146, 112, 255) },
            { "Cambrian", new Color32(127, 160, 86, 255) }, { "Precambrian", new Color32(247, 67, 112, 255) },
        };

        /// <summary>
        /// The chart colour of a chronostratigraphic unit; a unit not on the chart list (e.g. a
        /// stage) gets a fixed colour made from its name, so it looks the same every time.
        /// </summary>
        public static Color GetStratigraphyColor(string name)
        {
            // Null becomes empty before trimming. For example, " Early Jurassic " turns into
            // "Lower Jurassic", which the table holds.
            var key = (name ?? string.Empty).Trim().Replace("Early ", "Lower ").Replace("Late ", "Upper ");
            // The Color32 converts to Color on return, with its 0–255 channels scaled to 0–1.
            if (ChartColors.TryGetValue(key, out var color))
                return color;

            // The fallback is a string hash with multiplier 31 over the lower-cased key, so
            // "aalenian" and "Aalenian" get one colour, in line with the case-insensitive lookup.
            // unchecked keeps overflow wrapping even in a checked build.
            var hash = 17;
            foreach (var c in key.ToLowerInvariant())
                hash = unchecked(hash * 31 + c);
            // The low 16 bits pick the hue from 0 to 1; for example, 32768 gives about 0.5.
            // Masking also drops the sign, so a negative hash still gives a valid hue. Fixed
            // saturation 0.45 and value 0.9 keep all fallback colours equally soft.
            return Color.HSVToRGB((hash & 0xFFFF) / 65535f, 0.45f, 0.9f);
        }
    }
}

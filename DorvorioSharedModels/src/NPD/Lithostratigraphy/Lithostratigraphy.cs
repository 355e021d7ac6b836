/*
 * Holds one lithostratigraphic unit record: its name, level, parent name, fact page URL, and the
 * numeric ids of the unit and its parent. The constructor sets all of them once, but they stay
 * publicly settable.
 */
using System;

namespace Dorvorio.Shared.Models.NPD.Lithostratigraphy
{
    public class Lithostratigraphy
    {
        public string UnitName { get; set; }
        public string Level { get; set; }
        public string Parent { get; set; }
        public string FactPageUrl { get; set; }
        public int NpdIdUnit { get; set; }
        public int NpdIdParent { get; set; }

        public Lithostratigraphy(String unitName, String level, String parent, String factPageUrl, int npdIdUnit,
            int npdIdParent)
        {
            UnitName = unitName;
            Level = level;
            Parent = parent;
            FactPageUrl = factPageUrl;
            NpdIdUnit = npdIdUnit;
            NpdIdParent = npdIdParent;
        }
    }
}

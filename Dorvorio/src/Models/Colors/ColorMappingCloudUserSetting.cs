/*
 * Holds a section name, a list of color map ids and a list of flags, and finds where a map id sits
 * in the id list.
 */
using System;
using System.Collections.Generic;

namespace Dorvorio.Models.Colors
{
    public class ColorMappingCloudUserSetting
    {
        public string SectionName { get; set; }
        public List<Guid> ColorMapId { get; set; }
        public List<bool> ColorMapPreference { get; set; }
        
        public ColorMappingCloudUserSetting(string sectionName, List<Guid> colorMapId, List<bool> colorMapPreference)
        {
            SectionName = sectionName;
            ColorMapId = colorMapId;
            ColorMapPreference = colorMapPreference;
        }

        /// <summary>
        /// Returns the first matching position, or -1 when the id is absent.
        /// </summary>
        public int IndexOfColorMap(Guid mapId)
        {
            return ColorMapId.IndexOf(mapId);
        }
    }
}

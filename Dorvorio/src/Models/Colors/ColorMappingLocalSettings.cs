/*
 * Holds a section name with a flag for each color map id.
 */
using System;
using System.Collections.Generic;

namespace Dorvorio.Models.Colors
{
    public class ColorMappingLocalSettings
    {
        public string SectionName { get; set; }
        
        public Dictionary<Guid, bool> ColorSectionLocalUserSetting { get; set; }

        public ColorMappingLocalSettings(string sectionName, Dictionary<Guid, bool> localSetting)
        {
            SectionName = sectionName;
            ColorSectionLocalUserSetting = localSetting;
        }
        
        /// <summary>
        /// Copies the dictionary reference, not its entries, so flag changes made through either
        /// object show in both.
        /// </summary>
        public ColorMappingLocalSettings(ColorMappingLocalSettings settings)
        {
            SectionName = settings.SectionName;
            ColorSectionLocalUserSetting = settings.ColorSectionLocalUserSetting;
        }
    }
}

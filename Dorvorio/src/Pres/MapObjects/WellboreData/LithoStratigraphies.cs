using System;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
    /// <summary>
    /// The lithostratigraphic units of one wellbore, by level.
    /// </summary>
    public class LithoStratigraphies
    {
        public LithoStratigraphy[] Groups { get; set; } = Array.Empty<LithoStratigraphy>();
        public LithoStratigraphy[] Formations { get; set; } = Array.Empty<LithoStratigraphy>();
    }
}

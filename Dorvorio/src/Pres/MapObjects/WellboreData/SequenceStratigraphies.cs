using System;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
    /// <summary>
    /// The sequence stratigraphy of one wellbore: its 2nd, 3rd and 4th order sequences.
    /// </summary>
    public class SequenceStratigraphies
    {
        public SequenceStratigraphy[] SecondOrder { get; set; } = Array.Empty<SequenceStratigraphy>();
        public SequenceStratigraphy[] ThirdOrder { get; set; } = Array.Empty<SequenceStratigraphy>();
        public SequenceStratigraphy[] FourthOrder { get; set; } = Array.Empty<SequenceStratigraphy>();
    }
}

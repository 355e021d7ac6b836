using System;

namespace Dorvorio.Pres.MapObjects.WellboreData
{
    /// <summary>
    /// The well data records of one wellbore (cores, core photos, casings, chronostratigraphy).
    /// </summary>
    public class WellMetadataCollection
    {
        public WellMetadataCollection(string wellboreName, Guid wellboreId)
        {
        }
    }
}

/*
 * Immutable record of one cored interval, filled in one step by the constructor and never changed
 * afterwards. Nothing converts units, so all three depth figures stay in the unit named by
 * CoreIntervalUnitOfMeasurement, and CoreSampleAvailable is kept as the raw string it was given.
 */
using System;

namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// A cored interval as listed by the NPD FactPages wellbore core table, depths in the unit of
    /// CoreIntervalUnitOfMeasurement.
    /// </summary>
    public class WellboreCore : IWellboreCore
    {
        public string WellboreName { get; }
        public int CoreNumber { get; }
        public double CoreIntervalTop { get; }
        public double CoreIntervalBottom { get; }
        public string CoreIntervalUnitOfMeasurement { get; }
        public double CoreTotalLength { get; }
        public int NumberOfCores { get; }
        public string CoreSampleAvailable { get; }
        public int WellboreNpdId { get; }
        public DateTime DateUpdated { get; }
        public DateTime DateSynced { get; }

        /// <summary>
        /// Top, bottom and total length are taken as given; nothing checks that top lies above
        /// bottom or that the length matches their difference.
        /// </summary>
        public WellboreCore(string wellboreName, int coreNumber, double coreIntervalTop, double coreIntervalBottom,
            string coreIntervalUnitOfMeasurement, double coreTotalLength, int numberOfCores, string coreSampleAvailable,
            int wellboreNpdId, DateTime dateUpdated, DateTime dateSynced)
        {
            WellboreName = wellboreName;
            CoreNumber = coreNumber;
            CoreIntervalTop = coreIntervalTop;
            CoreIntervalBottom = coreIntervalBottom;
            CoreIntervalUnitOfMeasurement = coreIntervalUnitOfMeasurement;
            CoreTotalLength = coreTotalLength;
            NumberOfCores = numberOfCores;
            CoreSampleAvailable = coreSampleAvailable;
            WellboreNpdId = wellboreNpdId;
            DateUpdated = dateUpdated;
            DateSynced = dateSynced;
        }
    }
}

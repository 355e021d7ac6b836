/*
 * Holds ten text fields describing a prospect's reservoir, source rock and seal as Chrono and
 * Litho values. The reservoir is given as a From/To range, the source rock as Primary/Secondary,
 * and the seal as a single pair.
 */
namespace Dorvorio.Shared.Models.NPD.Prospect
{
    public class ReservoirInfo
    {
        public string ReservoirChronoFrom { get; set; }
        public string ReservoirChronoTo { get; set; }
        public string ReservoirLithoFrom { get; set; }
        public string ReservoirLithoTo { get; set; }
        public string SourceRockChronoPrimary { get; set; }
        public string SourceRockChronoSecondary { get; set; }
        public string SourceRockLithoPrimary { get; set; }
        public string SourceRockLithoSecondary { get; set; }
        public string SealChrono { get; set; }
        public string SealLitho { get; set; }

        /// <summary>
        /// Used by the loader when the Reservoir property is empty, and by Newtonsoft.Json during
        /// deserialization; every field stays null until it is set.
        /// </summary>
        public ReservoirInfo()
        {
            
        }

        /// <summary>
        /// Assigns each argument to the property of the same name, with no validation or trimming.
        /// </summary>
        public ReservoirInfo(string reservoirChronoFrom, string reservoirChronoTo, string reservoirLithoFrom, string reservoirLithoTo, string sourceRockChronoPrimary, string sourceRockChronoSecondary, string sourceRockLithoPrimary, string sourceRockLithoSecondary, string sealChrono, string sealLitho)
        {
            ReservoirChronoFrom = reservoirChronoFrom;
            ReservoirChronoTo = reservoirChronoTo;
            ReservoirLithoFrom = reservoirLithoFrom;
            ReservoirLithoTo = reservoirLithoTo;
            SourceRockChronoPrimary = sourceRockChronoPrimary;
            SourceRockChronoSecondary = sourceRockChronoSecondary;
            SourceRockLithoPrimary = sourceRockLithoPrimary;
            SourceRockLithoSecondary = sourceRockLithoSecondary;
            SealChrono = sealChrono;
            SealLitho = sealLitho;
        }
    }
}

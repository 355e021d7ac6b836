/*
 * Holds four statistics for one quantity: low P90, base mode, base mean and high P10.
 */
namespace Dorvorio.Shared.Models.NPD.Prospect
{
    public class Phase
    {
        public double LowP90 { get; set; }

        public double BaseMode { get; set; }

        public double BaseMean { get; set; }

        public double HighP10 { get; set; }
    }
}

namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// One row of the NPD casing and leak-off test table, read from casingsandlots.json. Diameters
    /// in inches, depths in metres, mud density in g/cm3.
    /// </summary>
    public class WellboreCasingAndLot : IWellboreCasingAndLot
    {
        public string WellboreName { get; set; }
        public string CasingType { get; set; }
        public string CasingDiameter { get; set; }
        public double CasingDepth { get; set; }
        public string HoleDiameter { get; set; }
        public double HoleDepth { get; set; }
        public double LotMudDensity { get; set; }
    }
}

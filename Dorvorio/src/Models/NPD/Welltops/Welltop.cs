namespace Dorvorio.Models.NPD.Welltops
{
    /// <summary>
    /// One formation top of a wellbore, with measured and vertical top depths in metres. The level
    /// comes from the NPD name suffix: "NORDLAND GP" is a GROUP, "UTSIRA FM" a FORMATION, "x MBR" a
    /// MEMBER and "x SUBGP" a SUBGROUP. The base is unknown (NaN) until set, and so is the
    /// thickness.
    /// </summary>
    public class Welltop : IWelltop
    {
        public string Name { get; }
        public string Well { get; }
        public string NpdId { get; }
        public string Level { get; }
        public double Top { get; }
        public double TvdTop { get; }
        public double Base { get; set; } = double.NaN;
        public double MdThickness => Base - Top;

        public Welltop(string well, string npdId, double tvdTop, double mdTop, string name)
        {
            Well = well;
            NpdId = npdId;
            TvdTop = tvdTop;
            Top = mdTop;
            Name = name;
            Level = LevelFromName(name);
        }

        private static string LevelFromName(string name)
        {
            var words = (name ?? string.Empty).Trim().ToUpperInvariant().Split(' ');
            switch (words[words.Length - 1])
            {
                case "GP": return "GROUP";
                case "SUBGP": return "SUBGROUP";
                case "FM": return "FORMATION";
                case "MBR": return "MEMBER";
                default: return string.Empty;
            }
        }
    }
}

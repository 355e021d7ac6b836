namespace Dorvorio.Shared.Models.JALLATOR
{
    /// <summary>
    /// One company's share of a licence or field as JALLATOR gives it, under its JALLATOR name
    /// and its NPD name.
    /// </summary>
    public class JallatorOwnership
    {
        public string QuanorenName { get; set; }
        public string NpdName { get; set; }
        /// <summary>
        /// Share in percent, e.g. 40 for 40 %.
        /// </summary>
        public double CompanyShare { get; set; }

        public string CompanyShareAsText => $"{CompanyShare}%";
    }
}

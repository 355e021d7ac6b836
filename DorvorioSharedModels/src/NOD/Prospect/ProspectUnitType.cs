namespace Dorvorio.Shared.Models.NOD.Prospect
{
    /// <summary>
    /// Units of the plottable prospect attributes; GetUnitSymbol in PlottableProspectAttributeValue
    /// gives each its label.
    /// </summary>
    public enum ProspectUnitType
    {
        Meter,
        Fraction,
        Millidarcy,
        MillSm3,
        BillSm3,
        Bar,
        DegreeCelsius,
        Km2,
        BillM3,
        Rm3Sm3,
        Sm3Rm3,
        Sm3Sm3,
        Boe
    }
}

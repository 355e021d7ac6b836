namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// One row of the NPD casing and leak-off test table, read from casingsandlots.json.
    /// </summary>
    public class WellboreCasingAndLot : IWellboreCasingAndLot
    {
    }
}

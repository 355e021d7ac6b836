namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// A casing string of a wellbore with its hole and leak-off test data.
    /// </summary>
    public interface IWellboreCasingAndLot
    {
    }
}

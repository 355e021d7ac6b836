namespace Dorvorio.Pres.MapObjects.Utils
{
    /// <summary>
    /// A field's original recoverable volumes as stored in its "Reserves" property.
    /// </summary>
    public class Reserves
    {
    }
}

namespace Dorvorio.Models.NPD.Fields
{
    /// <summary>
    /// One record of the reserves of a field, as listed by the field manager.
    /// </summary>
    public interface IFieldReserves
    {
    }
}

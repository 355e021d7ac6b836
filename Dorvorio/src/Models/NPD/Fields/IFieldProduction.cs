namespace Dorvorio.Models.NPD.Fields
{
    /// <summary>
    /// One record of a field's production in a year, as listed by the field manager.
    /// </summary>
    public interface IFieldProduction
    {
    }
}

namespace Dorvorio.Models.NPD.Fields
{
    /// <summary>
    /// One record of a field's tax balance, as listed by the field manager.
    /// </summary>
    public interface IFieldTaxBalance
    {
    }
}

namespace Dorvorio.Models.NPD.Fields
{
    /// <summary>
    /// One record of a company's share in a field over a period, as listed by the field manager.
    /// </summary>
    public interface IFieldLicensee
    {
    }
}

namespace Dorvorio.Models.NPD.Fields
{
    /// <summary>
    /// One record of a text describing a field, as listed by the field manager.
    /// </summary>
    public interface IFieldDescription
    {
    }
}

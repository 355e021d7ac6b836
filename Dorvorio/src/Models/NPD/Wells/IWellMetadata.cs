namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// A well data record stored with a wellbore: what kind of data it is, who delivered it, and
    /// the values as JSON.
    /// </summary>
    public interface IWellMetadata
    {
    }
}

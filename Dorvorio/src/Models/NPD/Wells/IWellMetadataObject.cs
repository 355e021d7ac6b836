namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// Well data built from one metadata record (cores, core photos, casings, stratigraphy).
    /// </summary>
    public interface IWellMetadataObject
    {
    }
}

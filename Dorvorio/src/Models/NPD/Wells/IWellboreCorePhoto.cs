namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// A photo of one core, titled with its depth interval.
    /// </summary>
    public interface IWellboreCorePhoto
    {
    }
}

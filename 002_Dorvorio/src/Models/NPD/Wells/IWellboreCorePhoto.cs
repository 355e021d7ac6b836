namespace Dorvorio.Models.NPD.Wells
{
    /// <summary>
    /// A photo of one core, titled with its depth interval.
    /// </summary>
    public interface IWellboreCorePhoto
    {
        string WellboreName { get; }
        int CoreNumber { get; }
        string CorePhotoTitle { get; }
        string ImageUrl { get; }
    }
}

namespace Dorvorio.IO.NPD.Wells
{
    /// <summary>
    /// Reads core photo records; what source means (a path or the CSV text) is up to the reader.
    /// </summary>
    public interface IWellCorePhotoIo
    {
    }
}

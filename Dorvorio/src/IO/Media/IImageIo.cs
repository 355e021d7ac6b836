namespace Dorvorio.IO.Media
{
    /// <summary>
    /// Reads the images of a source (a folder, for the local reader) as textures.
    /// </summary>
    public interface IImageIo
    {
    }
}

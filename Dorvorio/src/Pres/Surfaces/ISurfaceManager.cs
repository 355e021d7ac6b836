namespace Dorvorio.Pres.Surfaces
{
    /// <summary>
    /// Holds the loaded surfaces and saves, finds and deletes them in the cloud.
    /// </summary>
    public interface ISurfaceManager
    {
    }
}

namespace Dorvorio.Surfaces
{
    /// <summary>
    /// The content record of a surface as the server returns it: its id, type and stored files.
    /// </summary>
    public class SurfaceResult
    {
        public string id { get; set; }
        public string contentType { get; set; }
        public SurfaceFiles[] files { get; set; }
    }
}

namespace Dorvorio.Surfaces
{
    /// <summary>
    /// The content record of a surface as the server returns it: its id.
    /// </summary>
    public class SurfaceResult
    {
        public string id { get; set; }
    }
}

namespace Dorvorio.Shared.Models.GeoJson
{
    /// <summary>
    /// A list of the most used GeoJson object types
    /// </summary>
    public enum GeoType
    {
        /// <summary>
        /// A default GeoType is Point, not None, since None comes last.
        /// </summary>
        Point,
        Line,
        Polygon,
        None,
        Unknown
    }
}

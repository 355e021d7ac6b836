using Dorvorio.Models.ApplicationSettings.Tools;
using Dorvorio.Pres.MapObjects.Tags;
using GeoJSON.Net.Feature;

namespace Dorvorio.IO.ApplicationSettings
{
    /// <summary>
    /// Settings the user keeps about the data itself.
    /// </summary>
    public interface IDataSettings
    {
        MapObjectTag[] MapObjectTags { get; set; }
        RadiusRulerData[] RadiusRulers { get; set; }
        LinearRulerData[] LinearRulers { get; set; }
        Feature[] CustomPolygons { get; set; }
    }
}

using Dorvorio.Pres.Utils;

namespace Dorvorio.Pres.MapObjects.GeoJson.Models
{
    // Interface used to apply runtime changes to a MapObject without applying direct changes to the serialized model.
    // This is also used by MapObjects to tell renderer/UI components about the object's geometric properties.
    // Implementing 'IGeoJsonModel' shows that a given model is a geometry model, e.g. either a point, line, or polygon.
    // Implementing ILineModel shows that a given model is a line (and not a point or a polygon).
    public interface ILineModel
    {
        /// <summary>
        /// When LoopLine is true, the last point joins back to the first.
        /// </summary>
        bool LoopLine { get; }
        Line[] LineData { get; }
    }
}

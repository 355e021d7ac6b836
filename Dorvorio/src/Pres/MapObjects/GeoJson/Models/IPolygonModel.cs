using Dorvorio.Pres.MapObjects.Geometry;
using Dorvorio.Pres.Utils;

namespace Dorvorio.Pres.MapObjects.GeoJson.Models
{
    // Interface used to apply runtime changes to a MapObject without applying direct changes to the serialized model.
    // This is also used by MapObjects to tell renderer/UI components about the object's geometric properties.
    // Implementing 'IGeoJsonModel' shows that a given model is a geometry model, e.g. either a point, line, or polygon.
    // Implementing IPolygonModel shows that a given model is a polygon (and not a line or a point).
    public interface IPolygonModel : ILineModel
    {
        /// <summary>
        /// Mesh data for the filled area, alongside the outline from ILineModel.
        /// </summary>
        MeshData[] GeoMeshData { get; }
    }
}

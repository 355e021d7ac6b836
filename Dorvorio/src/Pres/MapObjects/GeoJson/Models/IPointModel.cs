using UnityEngine;

namespace Dorvorio.Pres.MapObjects.GeoJson.Models
{
    // Interface used to apply runtime changes to a MapObject without applying direct changes to the serialized model.
    // This is also used by MapObjects to tell renderer/UI components about the object's geometric properties.
    // Implementing 'IGeoJsonModel' shows that a given model is a geometry model, e.g. either a point, line, or polygon.
    // Implementing IPointModel shows that a given model is a point (and not a line or a polygon).
    public interface IPointModel 
    {
        /// <summary>
        /// The icon drawn at Position, scaled against IconSizeReference.
        /// </summary>
        Sprite Sprite { get;  }
        float IconSizeReference { get;  }
        Vector3 Position { get; }
    }
}

using UnityEngine;

namespace Dorvorio.Pres.Utils.PointTransformations
{
    /// <summary>
    /// Turns points given in a datum and UTM zone into other (e.g. world) coordinates.
    /// </summary>
    public interface IPointTransformation
    {
        Vector3[] Transform(Vector3[] points, string geodeticDatum, int utmZone);
    }
}

using UnityEngine;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Read-only vertices of a polygon in world space.
    /// </summary>
    public interface IPolygon3D
    {
        int VertexCount { get; }
        Vector3 this[int index] { get; }
    }
}

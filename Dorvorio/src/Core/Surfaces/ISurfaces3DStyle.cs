using UnityEngine;

/*
Interface for 3D surfaces.
*/

namespace Dorvorio.Core.Surfaces
{
    public interface ISurfaces3DStyle
    {
        /// <summary>
        /// The material used to render the surface.
        /// </summary>
        Material SurfaceMaterial { get; }
    }
}

using System;

namespace Dorvorio.Surfaces
{
    /// <summary>
    /// A result of the cloud's surface conversion services, for the surface with ContentId.
    /// </summary>
    public abstract class SurfaceCloudServices
    {
        public Guid ContentId { get; set; }
    }
}

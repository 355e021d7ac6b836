using System;

namespace Dorvorio.Shared.Models.Internal.Colors
{
    /// <summary>
    /// The colour an attribute value is mapped to: a library colour by ContentId, or a picked
    /// colour held in Color. Color is null until known.
    /// </summary>
    public interface IMappedColor
    {
        Guid ContentId { get; set; }
        RGB? Color { get; set; }
    }
}

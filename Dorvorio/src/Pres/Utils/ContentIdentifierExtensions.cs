using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Pres.Utils
{
    /// <summary>
    /// Conversions of stored content identifiers.
    /// </summary>
    public static class ContentIdentifierExtensions
    {
        /// <summary>
        /// An identifier that finds its map object once it is loaded.
        /// </summary>
        public static MapObjectIdentifier ToMapObjectRef(this ContentIdentifier identifier)
        {
            return new MapObjectIdentifier(identifier.Name, identifier.ContentId, identifier.ContentType, identifier.DataType);
        }
    }
}

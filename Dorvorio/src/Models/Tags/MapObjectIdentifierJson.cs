using System;
using Dorvorio.IO.Serialization;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Models.Tags
{
    /// <summary>
    /// JSON form of a map object reference. The field names are those of ContentIdentifier, so
    /// either can be read as the other.
    /// </summary>
    public class MapObjectIdentifierJson : ISerializable<MapObjectIdentifier>
    {
        public string Name;
        public Guid ContentId;
        public string ContentType;
        public DataType DataType;

        public MapObjectIdentifierJson()
        {
        }

        public MapObjectIdentifierJson(IMapObjectIdentifier source)
        {
            Name = source.NameRef;
            ContentId = source.ContentId;
            ContentType = source.ContentType;
            DataType = source.DataType;
        }

        /// <summary>
        /// The identifier finds its map object once the scene has been initialized.
        /// </summary>
        public MapObjectIdentifier ToNiceObject()
        {
            return new MapObjectIdentifier(Name, ContentId, ContentType, DataType);
        }
    }
}

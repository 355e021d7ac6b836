/*
 * Converts a MapObjectTag to JSON and back, storing its colour as ColorJson and each tagged object
 * as a MapObjectIdentifierJson.
 */
using System;
using System.Linq;
using Dorvorio.IO.Serialization;
using Dorvorio.Pres.MapObjects.Tags;

namespace Dorvorio.Models.Tags
{
    /// <summary>
    /// JSON form of a tag with the references of everything it tags, loaded or not.
    /// </summary>
    public class MapObjectTagJson : ISerializable<MapObjectTag>
    {
        public Guid Id;
        public string Name;
        public string Description;
        public ColorJson Color;
        public int IconId;
        public TagVisibilityControlType VisibilityControlType;
        public MapObjectIdentifierJson[] TaggedMapObjects;

        public MapObjectTagJson()
        {
        }

        /// <summary>
        /// source.TaggedMapObjects must not be null, since Select would throw; the identifiers are
        /// copied into a new array.
        /// </summary>
        public MapObjectTagJson(MapObjectTag source)
        {
            Id = source.Id;
            Name = source.Name;
            Description = source.Description;
            Color = new ColorJson(source.Color);
            IconId = source.IconId;
            VisibilityControlType = source.VisibilityControlType;
            TaggedMapObjects = source.TaggedMapObjects.Select(m => new MapObjectIdentifierJson(m)).ToArray();
        }

        public MapObjectTag ToNiceObject()
        {
            // tagged is not evaluated here; each identifier is converted only when the sequence is
            // enumerated. Color and TaggedMapObjects must be non-null.
            var tagged = TaggedMapObjects.Select(m => (IMapObjectIdentifier)m.ToNiceObject());
            // VisibilityControlType is not a constructor argument, so it is set through the
            // initializer after construction.
            return new MapObjectTag(Id, Name, Description, Color.ToNiceObject(), IconId, tagged)
            {
                VisibilityControlType = VisibilityControlType
            };
        }
    }
}

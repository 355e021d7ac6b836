/*
 * Maps the data type of a map-object sub-layer to a wrapper around the matching attribute set,
 * building a fresh set and wrapper on each call. Data types without a set make TryGetAttributes
 * return false, with null in the out parameter.
 */
namespace Dorvorio.Pres.Attributes
{
    public static class AttributesExtensions
    {
        public static bool TryGetAttributes(Layers.MapObjectSubLayer layer, out IAttributesWrapper attributes)
        {
            IAttributesWrapper GetAttributes()
            {
                switch(layer.DataType)
                {
                    case Shared.Models.Internal.DataManagement.DataType.PublishedPlays:
                        return new AttributesWrapper<MapObjects.PublishedPlayOutline>(new PublishedPlaysAttributes(), layer);

                    case Shared.Models.Internal.DataManagement.DataType.Prospect:
                        return new AttributesWrapper<MapObjects.Prospect>(new ProspectAttributes(), layer);

                    case Shared.Models.Internal.DataManagement.DataType.StructuralElement:
                        return new AttributesWrapper<MapObjects.StructuralElement>(new StructuralElementsAttributes(), layer);

                    case Shared.Models.Internal.DataManagement.DataType.Wellbore:
                        return new AttributesWrapper<MapObjects.Wellbore>(new WellboreAttributes(), layer);

                    default:
                        // Any other data type has no attribute set, and the caller receives false.
                        return null;
                }
            }

            attributes = GetAttributes();
            return attributes != null;
        }
    }
}

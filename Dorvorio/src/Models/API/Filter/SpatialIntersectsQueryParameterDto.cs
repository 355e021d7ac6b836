using Dorvorio.Shared.Models.API.Content;

namespace Dorvorio.Models.API.Filter
{
    /// <summary>
    /// Condition met by items whose geometry intersects the given WKT shape.
    /// </summary>
    public class SpatialIntersectsQueryParameterDto : QueryParameterDto
    {
        public SpatialIntersectsQueryParameterDto(string logicalOperator, string wkt)
            : base(logicalOperator, "geometry", "SpatialIntersects", wkt)
        {
        }
    }
}

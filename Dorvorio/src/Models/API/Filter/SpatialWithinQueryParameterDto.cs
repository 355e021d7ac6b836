using Dorvorio.Shared.Models.API.Content;

namespace Dorvorio.Models.API.Filter
{
    /// <summary>
    /// Condition met by items whose geometry lies within the given WKT shape.
    /// </summary>
    public class SpatialWithinQueryParameterDto : QueryParameterDto
    {
        public SpatialWithinQueryParameterDto(string logicalOperator, string wkt)
            : base(logicalOperator, "geometry", "SpatialWithin", wkt)
        {
        }
    }
}

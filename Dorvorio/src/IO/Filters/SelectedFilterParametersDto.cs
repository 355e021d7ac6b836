using Dorvorio.Shared.Models.API.Content;

namespace Dorvorio.IO.Filters
{
    /// <summary>
    /// Stored form of one query row of a custom filter and whether it is enabled.
    /// </summary>
    public class SelectedFilterParametersDto
    {
        public QueryParameterDto Query { get; set; }
        public bool Enabled { get; set; }
    }
}

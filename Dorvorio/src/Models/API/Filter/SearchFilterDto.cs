using System.Collections.Generic;
using System.Linq;
using Dorvorio.Shared.Models.API.Content;

namespace Dorvorio.Models.API.Filter
{
    /// <summary>
    /// Body of ContentFilter/Search: the conditions an item must meet and the properties to return.
    /// </summary>
    public class SearchFilterDto
    {
        /// <summary>
        /// Properties to return for each hit; empty returns whole items.
        /// </summary>
        public List<string> ReturnValues { get; set; }
        public List<QueryParameterDto> QueryParametersDto { get; set; }

        public SearchFilterDto(params QueryParameterDto[] query) : this(new List<string>(), query)
        {
        }

        public SearchFilterDto(List<string> returnValues, QueryParameterDto[] query)
        {
            ReturnValues = returnValues;
            QueryParametersDto = query.ToList();
        }
    }
}

/*
 * Defines the building blocks of the queries a filter sends. A condition is a logical operator,
 * property, comparison and value. There is also a grouping form that holds nested conditions, an
 * array-contains shortcut, and a wrapper that adds an enabled flag per row. FilterQuery holds the
 * DTO form with an active flag and rebuilds it when loaded from JSON.
 */
using Dorvorio.Pres.Content;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.API.Content;
using Newtonsoft.Json;

namespace Dorvorio.Core.Filters
{
    /// <summary>
    /// One row of a user filter; disabled rows stay in the list, but GetFilterQuery can leave them
    /// out.
    /// </summary>
    public class SelectedFilterParameters
    {
        public SelectedFilterParameters(string logicalOperator, string propertyName, string comparisonOperator, object value, bool enabled)
        {
            Query = new QueryParameter(logicalOperator, propertyName, comparisonOperator, value);
            Enabled = enabled;
        }
        public SelectedFilterParameters(QueryParameter query, bool enabled)
        {
            Query = query;
            Enabled = enabled;
        }
        public SelectedFilterParameters(Dorvorio.IO.Filters.SelectedFilterParametersDto dto) : this(new QueryParameter(dto.Query), dto.Enabled) { }

        public QueryParameter Query { get; set; }
        public bool Enabled { get; set; }
    }

    public class QueryParameter
    {
        public string LogicalOperator { get; set; }
        public string PropertyName { get; set; }
        public string ComparisonOperator { get; set; }
        public object Value { get; set; }

        public QueryParameter(string logicalOperator, string propertyName, string comparisonOperator, object value)
        {
            LogicalOperator = logicalOperator;
            PropertyName = propertyName;
            ComparisonOperator = comparisonOperator;
            Value = value;
        }

        public QueryParameter(QueryParameterDto dto) : this(dto.LogicalOperator, dto.PropertyName, dto.ComparisonOperator, dto.Value) { }
    }

    public class SubQueryParameter : QueryParameter
    {
        public QueryParameter[] SubQuery { get; set; }

        /// <summary>
        /// A group node: property, comparison and value are empty strings, the nested queries carry
        /// the conditions, and the logical operator joins the group to its siblings.
        /// </summary>
        public SubQueryParameter(string logicalOperator, QueryParameter[] subQuery) : base(logicalOperator, "", "", "") => SubQuery = subQuery;
    }

    public class ArrayContainsQueryParameter : QueryParameter
    {
        /// <summary>
        /// Fixes the comparison to ARRAY_CONTAINS, leaving the caller only the property and the
        /// value to match.
        /// </summary>
        public ArrayContainsQueryParameter(string logicalOperator, string propertyName, object value)
            : base(logicalOperator, propertyName, "ARRAY_CONTAINS", value) { }
    }

    public class FilterQuery
    {
        public bool IsActive { get; set; } = true;
        public QueryParameterDto Query { get; set; }
        
        /// <summary>
        /// No constructor sets Source; it stays null until assigned.
        /// </summary>
        public string Source { get; set; }

        public FilterQuery(string logicalOperator, string propertyName, string comparisonOperator, object value, bool isActive = true)
        {
            IsActive = isActive;
            Query = new QueryParameterDto(logicalOperator, propertyName, comparisonOperator, value);
        }

        public FilterQuery(string logicalOperator, string comparisonOperator, QueryParameterDto[] subQuery, bool isActive = true)
        {
            IsActive = isActive;
            Query = new QueryParameterDto(logicalOperator, comparisonOperator, subQuery);
        }
        
        /// <summary>
        /// Used by Newtonsoft.Json; it copies every part of the incoming query, including SubQuery,
        /// into a newly built DTO.
        /// </summary>
        [JsonConstructor]
        public FilterQuery(bool isActive, QueryParameterDto query)
        {
            IsActive = isActive;
            Query = new QueryParameterDto(query.LogicalOperator, query.PropertyName, query.ComparisonOperator, query.Value, query.SubQuery);
        }
    }
}

namespace Dorvorio.Shared.Models.API.Content
{
    /// <summary>
    /// One condition of a Search, Filter or GenericFilter query.
    /// </summary>
    public class QueryParameterDto
    {
        /// <summary>
        /// How this condition joins the ones before it: "AND" or "OR" (any case).
        /// </summary>
        public string LogicalOperator { get; set; }
        /// <summary>
        /// The stored property tested, as a dotted path (e.g. "FilterValues.Status").
        /// </summary>
        public string PropertyName { get; set; }
        /// <summary>
        /// "=", "!=", "&lt;", "&lt;=", "&gt;", "&gt;=", "Contains", or a spatial operator.
        /// </summary>
        public string ComparisonOperator { get; set; }
        public object Value { get; set; }
        /// <summary>
        /// Conditions grouped in brackets; when set, PropertyName and Value are unused.
        /// </summary>
        public QueryParameterDto[] SubQuery { get; set; }

        public QueryParameterDto()
        {
        }

        public QueryParameterDto(string queryOp, string key, string compareOp, object value,
            QueryParameterDto[] subQuery = null)
        {
            LogicalOperator = queryOp;
            PropertyName = key;
            ComparisonOperator = compareOp;
            Value = value;
            SubQuery = subQuery;
        }

        /// <summary>
        /// A bracketed group of conditions.
        /// </summary>
        public QueryParameterDto(string queryOp, QueryParameterDto[] subQuery)
        {
            LogicalOperator = queryOp;
            SubQuery = subQuery;
        }

        /// <summary>
        /// A bracketed group of conditions, keeping the group's comparison operator.
        /// </summary>
        public QueryParameterDto(string queryOp, string compareOp, QueryParameterDto[] subQuery)
        {
            LogicalOperator = queryOp;
            ComparisonOperator = compareOp;
            SubQuery = subQuery;
        }
    }
}

/*
 * Describes a filter-attribute response: an envelope with status fields wraps an array of
 * FilterAttributes. Each FilterAttributes ties a content id and its type, data type and source to
 * a list of FilterAttribute entries. Each entry pairs a name with a value type, an operation, a
 * value and an optional Range.
 */
using Dorvorio.Shared.Models.Internal.DataManagement;
using System;
using System.Collections.Generic;

namespace Dorvorio.Shared.Models.Internal.Filters
{
    public class GetFilterAttributesForContentModel
    {
        /// <summary>
        /// The filter payload; the remaining properties only report how the request went.
        /// </summary>
        public FilterAttributes[] result { get; set; }
        public object targetUrl { get; set; }
        public bool success { get; set; }
        public object error { get; set; }
        public bool unAuthorizedRequest { get; set; }
        public bool __abp { get; set; }
    }

    public class FilterAttributes : IContentModel
    {
        /// <summary>
        /// Every instance reports the same fixed type string, and there is no setter.
        /// </summary>
        public string ContentType { get { return "FilterAttributes"; } }
        /// <summary>
        /// Id of the content we are getting
        /// </summary>
        public Guid ContentId { get; set; }
        public string FilterContentType { get; set; }
        public string FilterDataType { get; set; }
        public string Source { get; set; }
        /// <summary>
        /// Starts as an empty list so entries can be added without a null check.
        /// </summary>
        public List<FilterAttribute> Attributes = new List<FilterAttribute>();
    }

    public class FilterAttribute
    {
        public string Name;
        /// <summary>
        /// Expected class of the value object, used for customized filter viewmodel creation
        /// </summary>
        public string ValueType;
        /// <summary>
        /// Expeceted logic operation called on the attribute
        /// </summary>
        public string Operation;
        public object Value;
        public Range Range;

        /// <summary>
        /// The range defaults to null, and nothing checks that value and range agree.
        /// </summary>
        public FilterAttribute(string name, string valueType, string operation, object value, Range range = null)
        {
            this.Name = name;
            this.ValueType = valueType;
            this.Operation = operation;
            this.Value = value;
            this.Range = range;
        }
    }

    public class Range
    {
        public object Min;
        public object Max;

        /// <summary>
        /// Either bound may be left null.
        /// </summary>
        public Range(object min = null, object max = null)
        {
            this.Min = min;
            this.Max = max;
        }
    }
}

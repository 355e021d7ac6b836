/*
 * Describes a custom filter (Version NewCustom, Type Custom) as a list of query rows that
 * Newtonsoft.Json can serialise and restore. Building it from arguments seeds an INITIAL row that
 * matches filter-data content of the spec's data type, optionally narrowed to one content type.
 * The JSON constructor restores saved rows exactly as they were. GetFilterQuery flattens the rows
 * into query parameters, and equality and hashing depend on ContentId alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Models.API.Filter;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using UnityEngine;
using Newtonsoft;
using Newtonsoft.Json;

namespace Dorvorio.Core.Filters
{
    public class FilterSpecs : IFilterBase, IContentModel, IEquatable<FilterSpecs>
    {
        public Action OnAnyChange;

        public FilterVersion Version => FilterVersion.NewCustom;

        public FilterType Type => FilterType.Custom;

        public Guid ContentId { get; set; }

        /// <summary>
        /// Gives IFilterBase callers a read-only view of the same id that the class itself exposes
        /// with a setter.
        /// </summary>
        Guid IFilterBase.ContentId => ContentId;

        public string Name { get; set; }
        public string Description { get; set; }
        public DataType DataType { get; set; }
        public string ContentType { get; set; }

        public Guid FilterGroupId { get; }

        public List<string> ContentTypes { get; }

        public Dorvorio.Shared.Models.Generic.AuditInfo.AuditInfo AuditInfo { get; set; }

        /// <summary>
        /// Passes null for name, description and content types and stamps audit info from
        /// AuditInfoUtils.GetCurrent(), so the new spec also gets the INITIAL row from the chained
        /// constructor.
        /// </summary>
        public FilterSpecs(Guid contentId, DataType dataType, string contentType=null) : 
            this(contentType, contentId, null, null, dataType, null, Core.AuditInfo.AuditInfoUtils.GetCurrent())
        {
            Debug.Log("instantiated with content id and datatype");

        }

        /// <summary>
        /// Initialised before any constructor body runs, so both DefaultQuerySegment and the JSON
        /// constructor's AddRange can append to it straight away.
        /// </summary>
        public List<FilterQuery> FilterQueries = new List<FilterQuery>();

        public FilterSpecs(string contentType, Guid contentId, string name, string description, DataType dataType, 
            List<string> contentTypes, Dorvorio.Shared.Models.Generic.AuditInfo.AuditInfo auditInfo)
        {
            ContentType = contentType;
            ContentId = contentId;
            Name = name;
            Description = description;
            DataType = dataType;
            // Both constructors assign this same hard-coded group id, whatever arguments they
            // receive.
            FilterGroupId = Guid.Parse("b9d2d244-1386-446b-9280-b86e73980f24");
            ContentTypes = contentTypes;
            AuditInfo = auditInfo;
            // Must come after the DataType assignment, because the seeded row embeds DataType's
            // string form; FilterQueries is still empty at this point, so the row is always added.
            DefaultQuerySegment(ContentType);
            Debug.Log("instantiated with default constructor");
        }

        /// <summary>
        /// Newtonsoft.Json uses this overload when deserialising. It skips DefaultQuerySegment, so
        /// saved rows come back unchanged without a second INITIAL row. A null filterQueries makes
        /// AddRange throw.
        /// </summary>
        [JsonConstructor]
        public FilterSpecs(string contentType, Guid contentId, string name, string description, DataType dataType,
            List<string> contentTypes, Dorvorio.Shared.Models.Generic.AuditInfo.AuditInfo auditInfo, List<FilterQuery> filterQueries)
        {
            FilterQueries.AddRange(filterQueries);
            ContentType = contentType;
            ContentId = contentId;
            Name = name;
            Description = description;
            DataType = dataType;
            FilterGroupId = Guid.Parse("b9d2d244-1386-446b-9280-b86e73980f24");
            ContentTypes = contentTypes;
            AuditInfo = auditInfo;
        }
    
        /// <summary>
        /// Keeps list order. With includeDisabledRows false, rows whose IsActive is false are left
        /// out, so rows [active, inactive, active] give two parameter sets.
        /// </summary>
        public QueryParameterDto[] GetFilterQuery(bool includeDisabledRows)
        {
                    return FilterQueries.Where(r => includeDisabledRows || r.IsActive)
                                        .Select(x => x.Query)
                                        .ToArray();

        }

        
        /// <summary>
        /// Seeding is skipped when any existing row's Query has the logical operator INITIAL in any
        /// letter case, so a call adds at most one such row.
        /// </summary>
        void DefaultQuerySegment(string contentType = null)
        {
            if (!FilterQueries.Any(x => x.Query.LogicalOperator.Equals("INITIAL", StringComparison.OrdinalIgnoreCase)))
            {

                // With a content type the row holds three AND clauses (ContentType,
                // ReferenceDataType, ReferenceContentType); without one, the ReferenceContentType
                // clause is dropped.
                if (contentType != null)
                {
                    QueryParameterDto p0 = new QueryParameterDto("AND", "ContentType", "=",
                        ContentTypeConstants.FilterData);
                    
                    QueryParameterDto p1 = new QueryParameterDto("AND", "ReferenceDataType", "=", DataType.ToString());
                    
                    QueryParameterDto p2 = new QueryParameterDto("AND", "ReferenceContentType", "=", contentType);

                    QueryParameterDto[] final = { p0, p1, p2 };
                    FilterQueries.Add(new FilterQuery("INITIAL", "=", final, true));
                }
                else
                {
                    QueryParameterDto p0 = new QueryParameterDto("AND", "ContentType", "=",
                        ContentTypeConstants.FilterData);
                    
                    QueryParameterDto p1 = new QueryParameterDto("AND", "ReferenceDataType", "=", DataType.ToString());

                    QueryParameterDto[] final = { p0, p1 };
                    FilterQueries.Add(new FilterQuery("INITIAL", "=", final, true));
                }
                
                
            }
            
        }
        
        /// <summary>
        /// Two specs count as equal when their ContentId values match, even if their names, data
        /// types or queries differ.
        /// </summary>
        public bool Equals(FilterSpecs other)
        {
            if (other==null) return false;
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return ContentId.Equals(other.ContentId);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Through this overload, an instance of a subclass never equals a plain FilterSpecs,
            // even when both have the same ContentId.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((FilterSpecs)obj);
        }

        /// <summary>
        /// ContentId has a public setter, so changing it while the instance sits in a hash-based
        /// set or dictionary leaves the instance filed under its old hash.
        /// </summary>
        public override int GetHashCode()
        {
            return ContentId.GetHashCode();
        }
    }
}

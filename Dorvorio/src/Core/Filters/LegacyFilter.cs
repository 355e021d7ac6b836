/*
 * Carries the settings of an older-style filter: identity, data type, group, the query that
 * applies it, an optional query that lists its possible values, and a free-form settings
 * dictionary. Every constructor funnels into the first one. The shorter variants fill in an empty
 * content-type list or a null possible-values query. Unlike custom filter specs, the filter's Type
 * is supplied by the caller.
 */
using System;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal.DataManagement;
using JetBrains.Annotations;
using System.Collections.Generic;

namespace Dorvorio.Core.Filters
{
    public class LegacyFilter : IFilterBase
    {
        public FilterVersion Version => FilterVersion.Legacy;

        public Guid ContentId { get; }

        public string Name { get; }

        /// <summary>
        /// Always empty, because no constructor sets it.
        /// </summary>
        public string Description { get; } = string.Empty;

        public DataType DataType { get; }

        public List<string> ContentTypes { get; }

        public Guid FilterGroupId { get; }

        /// <summary>
        /// Null whenever a constructor without possibleValuesQuery was used, so readers must check
        /// it before use.
        /// </summary>
        [CanBeNull]
        public QueryParameterDto[] GetPossibleValuesQuery { get; }

        public QueryParameterDto[] FilterQuery { get; }

        public FilterType Type { get; }

        public Dictionary<string, object> Settings { get; }

        // This is the constructor that allows for contentTypes and possibleValuesQuery.
        public LegacyFilter(Guid contentId, string name, DataType dataType, List<string> contentTypes,
            Guid filterGroupId,
            QueryParameterDto[] possibleValuesQuery, QueryParameterDto[] filterQuery, FilterType type)
        {
            ContentId = contentId;
            Name = name;
            DataType = dataType;
            // Stores the caller's list itself, so later changes to that list show here; only the
            // overloads that take contentTypes can leave it null.
            ContentTypes = contentTypes;
            FilterGroupId = filterGroupId;
            GetPossibleValuesQuery = possibleValuesQuery;
            FilterQuery = filterQuery;
            Type = type;
            // Each instance starts with its own empty dictionary.
            Settings = new Dictionary<string, object>();

        }

        // Constructor variant with possibleValuesQuery but without contentTypes.
        public LegacyFilter(Guid contentId, string name, DataType dataType,
            Guid filterGroupId,
            QueryParameterDto[] possibleValuesQuery, QueryParameterDto[] filterQuery, FilterType type)
            : this(contentId, name, dataType, new List<string>(), filterGroupId, possibleValuesQuery, filterQuery, type)
        {
        }

        // Constructor variant without possibleValuesQuery or contentTypes.
        public LegacyFilter(Guid contentId, string name, DataType dataType, Guid filterGroupId, QueryParameterDto[] filterQuery, FilterType type)
            : this(contentId, name, dataType, new List<string>(), filterGroupId, null, filterQuery, type)
        {
        }

        // Constructor variant with contentTypes but without possibleValuesQuery.
        public LegacyFilter(Guid contentId, string name, DataType dataType, List<string> contentTypes,
            Guid filterGroupId,
            QueryParameterDto[] filterQuery, FilterType type)
            : this(contentId, name, dataType, contentTypes, filterGroupId, null, filterQuery, type)
        {
        }

        public void AddSetting(string key, object value)
        {
            // Dictionary.Add throws on a duplicate key, so each setting can be added only once.
            // ListFilterModel later reads the FilterKey and ResetKeyword entries through the
            // indexer, which throws if either entry was never added.
            Settings.Add(key, value);
        }
    }
}

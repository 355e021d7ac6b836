/*
 * Holds a user-built filter definition: identity, target data type and content types, group, and a
 * list of query rows that each carry an enabled flag. It can be built from its parts or from a
 * DTO. Either way it starts a permission lookup and links OnAnyChange to marking the audit info
 * modified. GetFilterQuery turns the rows into the query parameters to send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using Dorvorio.Shared.Models.Internal;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine.Events;

namespace Dorvorio.Core.Filters
{
    using AuditInfo = Dorvorio.Shared.Models.Generic.AuditInfo.AuditInfo;

    public class FilterNew : IFilterBase, IContentModel, IPermissionObject, IEquatable<FilterNew>
    {
        /// <summary>
        /// Always reports the new custom version and the custom filter type, whatever the rows
        /// contain.
        /// </summary>
        public FilterVersion Version => FilterVersion.NewCustom;
        public FilterType Type => FilterType.Custom;
        public string ContentType => ContentTypeConstants.Filter;
        public Guid ContentId { get; }
        public string Name { get; }
        public string Description { get; }
        public DataType DataType { get; }
        public List<string> ContentTypes { get; }
        public Guid FilterGroupId { get; }
        public List<SelectedFilterParameters> FilterParameters { get; set; }
        
        /// <summary>
        /// Invoking it marks AuditInfo as modified, since both constructors subscribe that.
        /// </summary>
        public Action OnAnyChange;

        public PermissionLoader PermissionLoader { get; }
        public AuditInfo AuditInfo { get; }
        public FilterNew(Guid contentId, string name, string description, DataType dataType, List<string> contentTypes, Guid filterGroupId, List<SelectedFilterParameters> filterParameters, AuditInfo auditInfo)
        {
            ContentId = contentId;
            Name = name;
            Description = description;
            DataType = dataType;
            ContentTypes = contentTypes;
            FilterGroupId = filterGroupId;
            FilterParameters = filterParameters;
            AuditInfo = auditInfo;
            
            PermissionLoader = new PermissionLoader(contentId, Name);
            // Set before Refresh so the first load already retries on empty permissions.
            PermissionLoader.AutoRetryOnEmptyPermissions = true;
            PermissionLoader.Refresh();
            
            OnAnyChange += AuditInfo.MarkModified;
        }

        public FilterNew(Dorvorio.IO.Filters.FilterDtoNew dto)
        {
            ContentId = dto.ContentId;
            Name = dto.Name;
            Description = dto.Description;
            DataType = dto.DataType.Parse();
            ContentTypes = dto.ContentTypes;
            FilterGroupId = dto.FilterGroupId;
            // A missing parameter list becomes an empty list, so GetFilterQuery sees no null rows
            // list from this constructor.
            FilterParameters =
                dto.FilterParameters == null ? 
                    new List<SelectedFilterParameters>() : 
                    dto.FilterParameters
                       .Select(x => new SelectedFilterParameters(x))
                       .ToList();
            AuditInfo = new AuditInfo(dto.AuditInfo);
            
            PermissionLoader = new PermissionLoader(ContentId, Name);
            PermissionLoader.AutoRetryOnEmptyPermissions = true;
            PermissionLoader.Refresh();
            
            OnAnyChange += AuditInfo.MarkModified;
        }

        /// <summary>
        /// Keeps row order; rows [A enabled, B disabled] give [A] when includeDisabledRows is false
        /// and [A, B] when it is true.
        /// </summary>
        public QueryParameter[] GetFilterQuery(bool includeDisabledRows) =>
            FilterParameters
                .Where(r => includeDisabledRows || r.Enabled)
                .Select(x => x.Query)
                .ToArray();

        public bool Equals(FilterNew other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Identity is the content id alone, so different instances of the same filter compare
            // equal.
            return ContentId.Equals(other.ContentId);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((FilterNew) obj);
        }

        /// <summary>
        /// Hashes the content id to stay consistent with Equals.
        /// </summary>
        public override int GetHashCode() => ContentId.GetHashCode();
    }
}

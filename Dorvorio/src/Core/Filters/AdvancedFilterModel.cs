/*
 * Base for filters driven by a custom query rather than a single value. It wraps a LegacyFilter
 * and exposes that filter's id, data type, name and query arrays, while subclasses supply running,
 * activating, resetting and the info text. Construction resolves the optional filter group through
 * FilterManager and then registers the instance in the content's FilterCollection. IsActive and
 * IsLoading are watchables that subclasses set to report their state.
 */
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.API.Filter;
using Dorvorio.Pres.Content;
using Newtonsoft.Json;
using System;
using UnityEngine;
using Dorvorio.Pres.Managers;

namespace Dorvorio.Core.Filters
{
    public abstract class AdvancedFilterModel : IAdvancedFilter
    {
        private readonly LegacyFilter _filter;
        private readonly DataTypeContent _content;

        public abstract BoolWatchable CanReset { get; }
        public abstract void ResetFilter();
        public abstract void RefreshActive();
        public abstract string FilterInfo { get; }
        public BoolWatchable IsActive { get; } = new BoolWatchable();
        public BoolWatchable IsLoading { get; } = new BoolWatchable();
        public FilterVersion Version => FilterVersion.OldAdvanced;
        public abstract void RunFilter();
        public Guid Id => _filter.ContentId;
        public Shared.Models.Internal.DataManagement.DataType DataType => _filter.DataType;
        public string Name => _filter.Name;
        public string Description => string.Empty;
        public Shared.Models.API.Content.QueryParameterDto[] GetPossibleValuesQuery => _filter.GetPossibleValuesQuery;
        public Shared.Models.API.Content.QueryParameterDto[] FilterQuery => _filter.FilterQuery;
        public FilterCollection Collection => _content.Filters;
        public FilterType Type => FilterType.Advanced;
        public FilterGroup FilterGroup { get; }
        public bool HasGroup => FilterGroup != null;
        public abstract void MakeActive();
        public System.Action OnValueChanged { get; set; }
        /// <summary>
        /// Deletion does nothing for these filters: IsDeleting is always false and Delete has an
        /// empty body.
        /// </summary>
        public bool IsDeleting => false;
        public Action OnDeleting { get; set; }
        public PermissionLoader PermissionLoader { get; }

        protected AdvancedFilterModel( LegacyFilter filter, DataTypeContent content)
        {
            _filter = filter;
            _content = content;

            // Guid.Empty means the filter has no group, so FilterGroup stays null and HasGroup
            // reports false.
            if (_filter.FilterGroupId != Guid.Empty)
                FilterGroup = FilterManager.Instance.GetFilterGroup(_filter.FilterGroupId);

            // Registration happens inside the base constructor, so the collection holds this
            // object before the subclass constructor body has run.
            content.Filters.AddFilter(this);
        }

        public void Delete()
        {
            //Noop
        }
    }
}

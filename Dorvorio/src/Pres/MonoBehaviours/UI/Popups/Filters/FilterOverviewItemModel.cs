/*
 * Wraps one FilterSpecs for the overview rows. It reads active and loaded state live from
 * FilterManager and ContentManager, and fills empty query values when it is built.
 */
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Pres.Content;
using Dorvorio.Shared.Models.Internal.DataManagement;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups.Filters
{
    public class FilterOverviewItemModel
    {
        public FilterSpecs Filter;

        public bool IsVisibleInPanel => FilterManager.Instance.IsActive(Filter);

        public bool dataIsLoaded =>  
            Singleton<ContentManager>.Instance.TryGetDataTypeContent(Filter.DataType, out var data);

        public FilterOverviewItemModel(FilterSpecs filter)
        {
            var newFilter = CheckForContentType(filter);

            Filter = newFilter;
        }

        public void SetFilterVisibleInPanel(bool visible)
        {
            // Activates only when asked to show and the data type is loaded; every other case,
            // such as showing an unloaded filter, deactivates.
            if (visible)
            {
                if (dataIsLoaded)
                {
                    FilterManager.Instance.ActivateFilter(Filter);
                    return;
                }
            }

            FilterManager.Instance.DeactivateFilter(Filter);
        }

        /// <summary>
        /// Mutates and returns the same FilterSpecs instance, keeping each query in its original
        /// order. A non-INITIAL query with a null Value gets the FilterContentType of the first
        /// attribute whose FilterDataType equals the data type's name. First throws if no attribute
        /// matches.
        /// </summary>
        FilterSpecs CheckForContentType(FilterSpecs filter)
        {
            var newFilterQueries = new List<FilterQuery>();

            foreach (var query in filter.FilterQueries)
            {
                if (query.Query.LogicalOperator != "INITIAL" && query.Query.Value == null)
                {
                    var filterContent = FilterManager.Instance.AdvancedFilterAttributes
                        .First(x => x.FilterDataType == filter.DataType.ToString()).FilterContentType;
                    query.Query.Value = filterContent;
                    newFilterQueries.Add(query);
                }
                else
                {
                    newFilterQueries.Add(query);
                }
            }

            filter.FilterQueries = newFilterQueries;

            return filter;
        }
    }
}

/*
 * Table layout for filter overview rows: it builds rows from the given models, filters them by
 * name and gives every row a fixed height of 16.
 */
using System.Linq;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups.Filters
{
    public class CustomFiltersOverviewLayout : AbstractTableViewLayout<FilterOverviewItemModel, CustomFilterPopupItem>
    {
        public CustomFiltersOverviewLayout Init(FilterOverviewItemModel[] filterModels)
        {
            SetLayout(filterModels);
            // Rebuilds the parent's layout at once, so its size reflects the new rows in the same
            // frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr.parent.RectTr());
            return this;
        }

        public void SetTheme(IUiStyle style)
        {
            StyleTableView(style);
        }


        /// <summary>
        /// The name is lowercased before the substring test, so a filter named "Roads" matches the
        /// search text "road".
        /// </summary>
        protected override bool MatchesSearch(FilterOverviewItemModel item, string searchText) =>
            item.Filter.Name.ToLower().Contains(searchText);

        protected override float GetRowHeight(int index) => 16;
    }
}

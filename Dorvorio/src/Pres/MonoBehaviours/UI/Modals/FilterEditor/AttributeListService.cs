/*
 * Builds the filter editor's attribute list and links each item to filter rows.
 * GenerateAttributeList groups the given attributes by source, creates one item model per
 * attribute with AddRow and DeleteRow as its callbacks, and instantiates one group prefab per
 * source. The models are kept in _items and the groups in _groups. SetEditFilterQuery looks items
 * up in _items, so it finds nothing until GenerateAttributeList has run. Rows are created and
 * deleted through the modal's FilterRowServices, and all of them share the one FilterSpecs passed
 * to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Filters;
using Dorvorio.Shared.Models.Internal.Filters;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.FilterEditor
{
    /// <summary>
    /// Fills the filter editor's attribute selector: one group per source, one tickable item per
    /// attribute. Ticking an item adds a filter row for it to the spec, unticking removes it. The
    /// search field shows only the items whose name contains the text.
    /// </summary>
    public class AttributeListService
    {
        private readonly AdvancedFilterModal _modal;
        private readonly FilterSpecs _model;
        private readonly List<AttributeGroupPrefab> _groups = new List<AttributeGroupPrefab>();
        /// <summary>
        /// Holds every item model across all groups, so SetEditFilterQuery can find an attribute by
        /// name without going through the groups.
        /// </summary>
        private readonly List<AttributeListItemModel> _items = new List<AttributeListItemModel>();

        private AdvancedFilterModalContent Content => _modal.AdvanceFilterContent;

        public AttributeListService(AdvancedFilterModal modal, FilterSpecs model)
        {
            _modal = modal;
            _model = model;
        }

        public void GenerateAttributeList(FilterAttributes[] attributes)
        {
            Content.SearchInputField.gameObject.SetActive(true);
            Content.AttributeItemScrollRect.gameObject.SetActive(true);
            // The listeners are removed first and the text is reset without notify, and only then
            // is Search added again. A repeated call therefore does not stack listeners, and the
            // reset does not start a search.
            Content.SearchInputField.onValueChanged.RemoveAllListeners();
            Content.SearchInputField.SetTextWithoutNotify(string.Empty);
            Content.SearchInputField.onValueChanged.AddListener(Search);
            Content.ClearButton.onClick.RemoveAllListeners();
            // Assigning text this way does fire onValueChanged, so clearing runs Search with an
            // empty string and shows every item again.
            Content.ClearButton.onClick.AddListener(() => Content.SearchInputField.text = string.Empty);

            // Entries that share a Source merge into one group, and groups keep the order in which
            // their source first appears.
            foreach (var sourceGroup in attributes.GroupBy(a => a.Source))
            {
                // Each item carries the FilterContentType and Source of its parent entry. The same
                // attribute name can therefore appear several times with different content types.
                var models = sourceGroup
                    .SelectMany(a => a.Attributes.Select(attr => new AttributeListItemModel(attr, a.FilterContentType, a.Source)))
                    .ToList();
                foreach (var model in models)
                {
                    model.OnAdd = AddRow;
                    model.OnDelete = DeleteRow;
                }
                _items.AddRange(models);

                var group = UnityEngine.Object.Instantiate(Content.AttributeGroupItem, Content.AttributeItemScrollRect.content);
                group.gameObject.SetActive(true);
                group.AttributeMainScrolRect = Content.AttributeItemScrollRect;
                group.Init(models, sourceGroup.Key);
                _groups.Add(group);
            }
        }

        /// <summary>
        /// Rebuilds the rows of a saved filter. These rows are deleted through their row service,
        /// so the attribute items are left unticked.
        /// </summary>
        public void SetEditFilterQuery(List<FilterQuery> filterQueries)
        {
            // Rows whose LogicalOperator is "INITIAL" get no row here. ToList takes a snapshot, so
            // the loop does not enumerate filterQueries directly.
            foreach (var query in filterQueries.Where(q => q.Query.LogicalOperator != "INITIAL").ToList())
            {
                // The content type is read from the saved row's Value. A null Value gives null,
                // which matches only items whose FilterContentType is null.
                var contentType = query.Query.Value?.ToString();
                // An item matching both name and content type wins; failing that, the first item
                // with the name is used whatever its type. Example: "Depth" exists with types A
                // and B; saved value B picks the B item, saved value C picks whichever Depth item
                // came first.
                var item = _items.FirstOrDefault(i => i.Attribute.Name == query.Query.PropertyName && i.FilterContentType == contentType)
                           ?? _items.FirstOrDefault(i => i.Attribute.Name == query.Query.PropertyName);
                if (item == null)
                {
                    Debug.LogWarning($"No attribute '{query.Query.PropertyName}' for the saved filter row");
                    continue;
                }

                item.IsEditMode = true;
                // Unlike AddRow, the new id is not written to item.FilterRowId, and the saved
                // query is passed so the row starts from its values.
                _modal.FilterRowServices.CreateNewQueryRow(item, Guid.NewGuid(), _model, query);
            }
        }

        private void AddRow(AttributeListItemModel item)
        {
            // A fresh id is made for each tick and stored on the item. The row service gets the
            // same id, so DeleteRow with that id reaches this row.
            item.FilterRowId = Guid.NewGuid();
            _modal.FilterRowServices.CreateNewQueryRow(item, item.FilterRowId, _model, null);
        }

        private void DeleteRow(Guid filterRowId) => _modal.FilterRowServices.DeleteQueryParent(filterRowId);

        private void Search(string text)
        {
            // Unity's overloaded == treats destroyed groups as null, so they are skipped.
            foreach (var group in _groups.Where(g => g != null))
            {
                // Null or empty text switches search off. SearchString is never left null.
                group.IsSearchActive = !string.IsNullOrEmpty(text);
                group.SearchString = text ?? string.Empty;
                group.SetAttributeListItemFromName();
            }
        }
    }
}

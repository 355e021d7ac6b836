using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Filters;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.API.Content;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.FilterEditor
{
    /// <summary>
    /// Provides core services for a Filter Row.
    /// </summary>
    public class FilterRowServices
    {
        /// <summary>
        /// Blueprint used to instantiate the row
        /// </summary>
        private readonly FilterRowInitializer _filterParameterPrefab;

        /// <summary>
        /// Container where the row should be instantiated to
        /// </summary>
        private readonly Transform _filterContent;

        /// <summary>
        /// The specification this row works upon
        /// </summary>
        private FilterSpecs _model;

        /// <summary>
        /// Whether the row is currently being edited
        /// </summary>
        public bool EditCustomModal;

        /// <summary>
        /// Event triggered when the parent (specs) of this row is
        /// updated
        /// </summary>
        public Action<QueryParameterDto[]> OnFilterRowParentUpdated;

        /// <summary>
        /// Create a new Filter Row Service
        /// </summary>
        /// <param name="filterParameterPrefab">A prefab to instantiate</param>
        /// <param name="filterContent">The content container for the row</param>
        public FilterRowServices(FilterRowInitializer filterParameterPrefab, Transform filterContent, bool editCustomModal = false)
        {
            _filterParameterPrefab = filterParameterPrefab;
            _filterContent = filterContent;
            EditCustomModal = editCustomModal;
        }

        /// <summary>
        /// Create a new Query Row based on the given AttributeListItemModel
        /// </summary>
        /// <param name="attr">An attribute that serves as basis for the row</param>
        /// <param name="filterRowId">The ID of the filter row</param>
        /// <param name="model">The filter model</param>
        public void CreateNewQueryRow(AttributeListItemModel attr, Guid filterRowId, FilterSpecs model, FilterQuery editFilterQuery)
        {
            // The model is replaced on every call, so all later syncs and deletes act on the spec
            // passed most recently.
            _model = model;

            FilterRowInitializer filterRow = InstantiateFilterRow(attr, filterRowId, editFilterQuery);
            InitializeFilterRow(filterRow, attr);

            // Only rows opened for editing get the delete hook here. The edit flags are reset
            // afterwards, so the next row for this attribute is created as a new row.
            if (!attr.IsEditMode)
            {
                return;
            }

            filterRow.FilterParentDeleted += DeleteQueryParent;
            attr.IsEditMode = false;
            EditCustomModal = false;
        }

        /// <summary>
        /// Instantiates a new row based on the filter row's prefab.
        /// </summary>
        /// <returns>The instantiated Filter Row</returns>
        private FilterRowInitializer InstantiateFilterRow(AttributeListItemModel attr, Guid filterRowId, FilterQuery editFilterQuery)
        {
            FilterRowInitializer filterRow = Object.Instantiate(_filterParameterPrefab, _filterContent);

            if (attr.IsEditMode)
            {
                // A missing edit query is logged, and the row is still built as a blank new row so
                // the editor stays usable.
                if (editFilterQuery == null)
                {
                    Debug.LogError("Edit filter query is null in filter row services");
                    filterRow.Init(attr.Attribute, true, filterRowId, attr.AttributeSource);
                    return filterRow;
                }
                
                filterRow.Init(attr.Attribute, editFilterQuery, filterRowId, attr.AttributeSource);
            }
            else
            {
                filterRow.Init(attr.Attribute, true, filterRowId, attr.AttributeSource);
            }

            return filterRow;
        }

        /// <summary>
        /// Initialize a newly instantiated Filter Row
        /// </summary>
        /// <param name="row">The FilterRowInitializer</param>
        /// <param name="attr">The AttributeListItemModel upon which the row is based</param>
        private void InitializeFilterRow(FilterRowInitializer row, AttributeListItemModel attr)
        {
            // Unsubscribing first keeps the handler from being attached twice if the same row
            // passes through here again.
            row.FilterRowParentUpdated -= FilterRowInitializerUpdated;

            row.Params.Query.Value = attr.FilterContentType;

            // Edit-mode rows are not appended, so their params do not enter the spec a second
            // time. Only new rows add an entry.
            if (!attr.IsEditMode)
            {
                _model.FilterQueries.Add(row.Params);
            }

            // The sync runs once before subscribing, so listeners get the current query right
            // away. Later changes from the row then arrive through the event.
            FilterRowInitializerUpdated();
            row.FilterRowParentUpdated += FilterRowInitializerUpdated;
        }

        /// <summary>
        /// Get the query row based on the query row's query ID
        /// </summary>
        /// <param name="filterRowId">The query row ID</param>
        /// <returns>The found query row</returns>
        private FilterRowInitializer GetFilterRowInitializer(Guid filterRowId)
        {
            // With no children there is nothing to search, so null is returned just as when no ID
            // matches.
            if (_filterContent.childCount == 0)
            {
                return null;
            }
            
            return _filterContent.GetComponentsInChildren<FilterRowInitializer>()
                .FirstOrDefault(x => x.FilterRowId == filterRowId);
        }

        /// <summary>
        /// Updates all parents and params for the given filter row.
        /// </summary>
        private void FilterRowInitializerUpdated()
        {
            // Children are written in sibling order into FilterQueries starting at slot 1. Slot 0
            // is never written here. With three rows, slots 1, 2 and 3 are replaced.
            int index = 1;

            if (_filterContent.transform.childCount == 0)
            {
                return;
            }

            foreach (Transform tr in _filterContent.transform.Children())
            {
                FilterRowInitializer queryRow = tr.transform.GetComponent<FilterRowInitializer>();
                // The row's attribute source is copied onto its params before storing them, so the
                // reported query carries each row's source.
                queryRow.Params.Source = queryRow.AttributeSource;
                _model.FilterQueries[index] = queryRow.Params;
                index++;
            }
            
            OnFilterRowParentUpdated?.Invoke(_model.GetFilterQuery(false));
        }

        /// <summary>
        /// Remove a Filter Row (also from the spec) if the cross on the Filter Row was clicked
        /// </summary>
        /// <param name="filterRowId">The ID for the Filter Row associated with the query parameter</param>
        public void DeleteQueryParent(Guid filterRowId)
        {
            FilterRowInitializer filterRowParent = GetFilterRowInitializer(filterRowId);

            if (filterRowParent == null)
            {
                return;
            }

            // The spec entry is matched by property name, not by row ID. If several entries share
            // a name, only the first one is removed.
            FilterQuery query = _model.FilterQueries.
                Where(x => x.Query.PropertyName == filterRowParent.Params.Query.PropertyName).ElementAt(0);
            
            _model.FilterQueries.Remove(query);
            
            // Unity destroys the object at the end of the frame. Until then the row is still a
            // child of the container.
            Object.Destroy(filterRowParent.gameObject);

            OnFilterRowParentUpdated?.Invoke(_model.GetFilterQuery(false));
        }
        
        public void Clear()
        {
            // After Clear, syncing or deleting needs a model again, which CreateNewQueryRow
            // supplies.
            _model = null;
        }
    }
}

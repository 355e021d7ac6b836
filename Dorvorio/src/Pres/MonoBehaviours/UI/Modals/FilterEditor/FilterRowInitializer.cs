using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Filters;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.API.Content;
using Dorvorio.Shared.Models.Internal.Filters;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.FilterEditor
{
    /// <summary>
    /// One attribute's block in the filter editor. Its Params is the query part for the attribute
    /// (logical operator = the attribute's operation, property = its name) whose sub-query holds one
    /// part per condition row (FilterRowPrefab) below it, in row order. A JOIN attribute gets one
    /// fixed row per sub-attribute; any other attribute starts with one row and can add more.
    /// </summary>
    public class FilterRowInitializer : MonoBehaviour
    {
        [SerializeField] private TMP_Text _attributeName;
        [SerializeField] private Toggle _enableToggle;
        [SerializeField] private Button _addRowButton;
        [SerializeField] private Button _deleteButton;
        [SerializeField] private Transform _rowContainer;
        [SerializeField] private FilterRowPrefab _filterRowPrefab;

        /// <summary>
        /// Raised with the row id when a block is deleted, so the attribute list can untick it.
        /// </summary>
        public static event Action<Guid> OnDeleteFilterRowParentClicked;

        public event Action FilterRowParentUpdated;
        public event Action<Guid> FilterParentDeleted;

        public FilterQuery Params { get; private set; }
        public string AttributeSource { get; private set; }
        public Guid FilterRowId { get; private set; }

        private readonly List<FilterRowPrefab> _rows = new List<FilterRowPrefab>();
        private FilterAttribute _attribute;

        /// <summary>
        /// A new block: an empty query part for the attribute and its first row(s).
        /// </summary>
        public void Init(FilterAttribute attribute, bool isEnabled, Guid filterRowId, string source)
        {
            InitBase(attribute, new FilterQuery(attribute.Operation, "=", new QueryParameterDto[0], isEnabled), filterRowId, source);
            Params.Query.PropertyName = attribute.Name;

            if (IsJoin)
            {
                foreach (var subAttribute in SubAttributes())
                    AddRow(subAttribute).Init(subAttribute, Params, isEnabled);
            }
            else
            {
                AddRow(attribute).Init(attribute, Params, isEnabled);
            }
        }

        /// <summary>
        /// A block restored from a saved query part. Its sub-query is emptied and each saved part
        /// rebuilt by its own row, which appends it again.
        /// </summary>
        public void Init(FilterAttribute attribute, FilterQuery editFilterQuery, Guid filterRowId, string source)
        {
            InitBase(attribute, editFilterQuery, filterRowId, source);
            var savedParts = Params.Query.SubQuery ?? new QueryParameterDto[0];
            Params.Query.SubQuery = new QueryParameterDto[0];

            foreach (var part in savedParts)
            {
                var rowAttribute = IsJoin
                    ? SubAttributes().FirstOrDefault(a => a.Name == part.PropertyName) ?? attribute
                    : attribute;
                AddRow(rowAttribute).Init(rowAttribute, part, Params, editFilterQuery.IsActive);
            }
        }

        private bool IsJoin => _attribute.Operation == "JOIN";

        private IEnumerable<FilterAttribute> SubAttributes() =>
            (_attribute.Value as JArray)?.Select(t => t.ToObject<FilterAttribute>()) ?? Enumerable.Empty<FilterAttribute>();

        private void InitBase(FilterAttribute attribute, FilterQuery query, Guid filterRowId, string source)
        {
            _attribute = attribute;
            Params = query;
            FilterRowId = filterRowId;
            AttributeSource = source;

            _attributeName.text = attribute.Name;
            _enableToggle.SetIsOnWithoutNotify(query.IsActive);
            _enableToggle.onValueChanged.AddListener(SetRowsEnabled);
            _deleteButton.onClick.AddListener(DeleteParentRow);
            _addRowButton.gameObject.SetActive(!IsJoin);
            _addRowButton.onClick.AddListener(() => AddRow(_attribute).Init(_attribute, Params, Params.IsActive));
        }

        private FilterRowPrefab AddRow(FilterAttribute attribute)
        {
            var row = Instantiate(_filterRowPrefab, _rowContainer);
            row.gameObject.SetActive(true);
            _rows.Add(row);
            row.FilterRowUpdated += () => FilterRowParentUpdated?.Invoke();
            row.FilterRowDelete += DeleteRow;
            return row;
        }

        /// <summary>
        /// Rows append their part in creation order, so a row's place in the list is the place of
        /// its part in the sub-query.
        /// </summary>
        private void DeleteRow(GameObject rowObject)
        {
            var index = _rows.FindIndex(r => r.gameObject == rowObject);
            if (index < 0) return;

            _rows.RemoveAt(index);
            var parts = Params.Query.SubQuery.ToList();
            if (index < parts.Count) parts.RemoveAt(index);
            Params.Query.SubQuery = parts.ToArray();
            Destroy(rowObject);
        }

        private void SetRowsEnabled(bool isEnabled)
        {
            Params.IsActive = isEnabled;
            foreach (var row in _rows)
                row.DisablingParameters(isEnabled);
            FilterRowParentUpdated?.Invoke();
        }

        /// <summary>
        /// Removes the block: a block opened for editing is removed by its row service, a new one
        /// through the attribute list, which unticks its attribute.
        /// </summary>
        public void DeleteParentRow()
        {
            FilterParentDeleted?.Invoke(FilterRowId);
            OnDeleteFilterRowParentClicked?.Invoke(FilterRowId);
        }

        public void SetTheme(IUiStyle style)
        {
            _attributeName.StyleText(TextType.Header3);
            _enableToggle.StyleToggle(style);
            _addRowButton.SetSelectableColors(SelectableStyle.Icon);
            _deleteButton.SetSelectableColors(SelectableStyle.Icon);
            foreach (var row in _rows.Where(r => r != null))
                row.SetTheme(style);
        }
    }
}

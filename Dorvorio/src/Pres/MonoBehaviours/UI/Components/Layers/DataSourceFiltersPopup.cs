/*
 * Fills three selection inputs (data types, sources and permission levels) from a set of data
 * sources and an applied filter, then turns each user change into a new DataSourceFilter sent to
 * OnFilterChanged. Init must run first: it sets the selection modes and hooks each input's change
 * event to FilterChanged. InitSources rebuilds the layouts and restores the applied selection
 * while _pauseFilterChanged is set, so restoring emits no filter. Hiding the popup clears
 * OnFilterChanged, so a caller has to subscribe again each time it shows the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Text;
using Dorvorio.Core.DataLayer;
using Dorvorio.Core.PermissionHandling;
using Dorvorio.Core.Util;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.Layers
{
    public class DataSourceFiltersPopup : PopupPanel
    {
        [Header("Permissions")]
        [SerializeField] private TMP_Text _permissionsHeader;
        [SerializeField] private ListSelectionInput.ListSelectionInput _permissionsInput;
        
        [Header("Sources")]
        [SerializeField] private TMP_Text _sourcesHeader;
        [SerializeField] private ListSelectionInput.ListSelectionInput _sourcesInput;
        
        [Header("Data types")]
        [SerializeField] private TMP_Text _dataTypesHeader;
        [SerializeField] private DataTypeSelectionInput _dataTypeInput;

        public Action<DataSourceFilter> OnFilterChanged;

        public const string MissingSourceText = "Not set";
        
        /// <summary>
        /// True only inside InitSources, so the selection changes made while restoring the applied
        /// filter do not reach FilterChanged.
        /// </summary>
        private bool _pauseFilterChanged;

        public override void Init()
        {
            _permissionsInput.SetSelectionType(SelectionType.SingleAndNone);
            _sourcesInput.SetSelectionType(SelectionType.Multiple);
            _dataTypeInput.SetSelectionType(SelectionType.Multiple);

            // The changed selection is ignored; FilterChanged rebuilds the whole filter from all
            // three inputs.
            _permissionsInput.OnSelectionChanged += _ => FilterChanged();
            _sourcesInput.OnSelectionChanged += _ => FilterChanged();
            _dataTypeInput.OnSelectionChanged += _ => FilterChanged();
            
            // Assigning null drops every subscriber, not just one.
            OnHide += () => OnFilterChanged = null;
        }

        public void InitSources(IEnumerable<DataSource> dataSources, DataSourceFilter appliedFilter)
        {
            _pauseFilterChanged = true;
            // Reuses the sequence if it is already an array, so the two queries below do not
            // enumerate the input twice.
            var dataSourceArr = dataSources as DataSource[] ?? dataSources.ToArray();
            // Collects the type of every sublayer across all sources, removes duplicates and sorts
            // them by display name.
            var dataTypes = dataSourceArr
                .SelectMany(d => d.SubLayers.Select(l => l.DataTypeInfo.Type))
                .Distinct()
                .OrderBy(dt => dt.Name())
                .ToArray();
            _dataTypeInput.SetLayout(dataTypes);
            _dataTypeInput.SetSelected(appliedFilter.DataTypes, invokeChanged: false);
            // The input is hidden when no sublayer supplies a type; the sources input below
            // follows the same rule.
            _dataTypeInput.gameObject.SetActive(dataTypes.Length > 0);
            
            var sources = dataSourceArr
                .SelectMany(d => d.GetSources())
                .Distinct()
                .OrderBy(o => o)
                .ToArray();
            _sourcesInput.ClearSelection();
            _sourcesInput.SetLayout(sources);
            // Every applied source must match a label in the new layout, or First throws.
            _sourcesInput.SetSelected(appliedFilter.Sources.Select(s => _sourcesInput.LayoutItems.First(p => p.Label == s)), invokeChanged: false);
            _sourcesInput.gameObject.SetActive(sources.Length > 0);
            
            // Labels are the enum names, in the fixed order Admin, Edit, View; FilterChanged
            // parses them back.
            var permissions = new[] { ShareLevel.Admin, ShareLevel.Edit, ShareLevel.View };
            _permissionsInput.ClearSelection();
            _permissionsInput.SetLayout(permissions.Select(s => s.ToString()));
            _permissionsInput.SetSelected(appliedFilter.ShareLevels.Select(s => _permissionsInput.LayoutItems.First(p => p.Label == s.ToString())), invokeChanged: false);
            _pauseFilterChanged = false;
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            new[] { _permissionsHeader, _sourcesHeader, _dataTypesHeader }.StyleText(TextType.Regular);

            _permissionsInput.SetTheme(style);
            _sourcesInput.SetTheme(style);
            _dataTypeInput.SetTheme(style);
        }

        private void FilterChanged()
        {
            if (_pauseFilterChanged) return;
            
            IEnumerable<string> sources = _sourcesInput.Selection.Select(p => p.Label);
            IEnumerable<DataType> dataType = _dataTypeInput.Selection;
            
            // A label that fails to parse falls back to View.
            IEnumerable<ShareLevel> permissions = _permissionsInput.Selection.Select(p => p.Label.ParseEnum(ShareLevel.View));
            
            // Copies each selection into an array, so the filter keeps the state at the moment of
            // the change.
            var filter = new DataSourceFilter(sources.ToArray(), dataType.ToArray(), permissions.ToArray());
            OnFilterChanged?.Invoke(filter);
        }
    }

    public struct DataSourceFilter
    {
        public string[] Sources;
        public DataType[] DataTypes;
        public ShareLevel[] ShareLevels;

        public DataSourceFilter(string[] sources, DataType[] dataTypes, ShareLevel[] shareLevels)
        {
            Sources     = sources;
            DataTypes   = dataTypes;
            ShareLevels = shareLevels;
        }

        /// <summary>
        /// Returns a new value with three empty arrays each time. Use this rather than default,
        /// whose arrays are null, because InitSources reads all three arrays.
        /// </summary>
        public static DataSourceFilter Empty => new(Array.Empty<string>(), Array.Empty<DataType>(), Array.Empty<ShareLevel>());
    }
}

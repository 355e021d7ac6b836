/*
 * Lets the user choose which loaded data types a tool includes, and remembers exclusions rather
 * than inclusions. Each showing rebuilds the list from the data types that have objects and
 * selects all of them except those excluded earlier, so a type that appears later starts out
 * included. Selection changes update the excluded set and pass the included types to
 * OnIncludedChanged. HasDataTypes follows the content manager, so callers can tell whether there
 * is anything to offer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility
{
    /// <summary>
    /// Picks which of the loaded data types a tool includes. Each showing lists the data types with
    /// objects, all included until the user deselects some.
    /// </summary>
    public class IncludeDataTypesPopup : PopupPanel
    {
        [SerializeField] private TMP_Text _header;
        [SerializeField] private DataTypeSelectionInput _dataTypesInput;

        public Action<IEnumerable<DataType>> OnIncludedChanged;
        /// <summary>
        /// Whether any data type has objects loaded, so that there is something to include.
        /// </summary>
        public readonly BoolWatchable HasDataTypes = new BoolWatchable();

        /// <summary>
        /// Kept across showings, so a type stays excluded even while it is missing from the list,
        /// until the user selects it again.
        /// </summary>
        private readonly HashSet<DataType> _excluded = new HashSet<DataType>();
        private bool _baseInited;

        public override void Init()
        {
            // base.Init runs on every call; only the one-time wiring below is guarded.
            base.Init();
            if (_baseInited) return;
            _baseInited = true;
            _header.text = "Include data types";
            OnShow += RefreshLayout;
            _dataTypesInput.OnSelectedChanged += (type, selected) =>
            {
                if (selected) _excluded.Remove(type);
                else _excluded.Add(type);
            };
            // ToArray hands listeners a fixed array of the included types.
            _dataTypesInput.OnSelectionChanged += included => OnIncludedChanged?.Invoke(included.ToArray());
            // Keeps HasDataTypes current between showings, not only when the popup opens.
            Singleton<ContentManager>.Instance.OnAnyDataTypeContentHasMapObjectsChanged += RefreshHasDataTypes;
            RefreshHasDataTypes();
        }

        private void RefreshHasDataTypes() =>
            HasDataTypes.Value = Singleton<ContentManager>.Instance.LoadedNonEmptyDataTypes.Any();

        private void RefreshLayout()
        {
            var types = Singleton<ContentManager>.Instance.LoadedNonEmptyDataTypes.ToArray();
            // Copied before SetLayout, so the exclusions used here stay fixed even if setting the
            // layout raises selection events that edit _excluded. For example, types {A, B} with B
            // excluded selects only A.
            var excluded = _excluded.ToArray();
            _dataTypesInput.SetLayout(types);
            _dataTypesInput.SetSelected(types.Except(excluded));
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _header.StyleText(TextType.Header3);
            _dataTypesInput.SetTheme(style);
        }
    }
}

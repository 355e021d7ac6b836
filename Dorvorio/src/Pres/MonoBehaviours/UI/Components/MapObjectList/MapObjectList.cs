/*
 * Shows a watchable list of map object identifiers as pooled option rows and rebuilds them
 * whenever the list or the optional search text changes. Init connects both change sources to
 * TryRefresh. TryRefresh drops selections that vanished, filters and optionally sorts by name,
 * then reuses or instantiates rows. In single-selection mode every row is a toggle whose state is
 * read from the shared selection list, so SetSelected changes that list and then refreshes so all
 * toggles redraw. Settings must be given through Init before any refresh can build rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Pres.MonoBehaviours.UI.Components.OptionsLayout;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.MapObjectList
{
    /// <summary>
    /// A list of map objects (or stored items standing for them), one row each, kept in step with
    /// the watchable list it shows. An optional search field narrows the rows to names containing
    /// its text. Depending on its settings a click selects one row, or rows cannot be selected.
    /// </summary>
    public class MapObjectList : MonoBehaviour
    {
        public enum Type
        {
            NoSelection,
            SingleSelection
        }

        /// <summary>
        /// How the list behaves: selection kind, row icons, row options, sorting by name and
        /// headers per data type.
        /// </summary>
        public class Settings
        {
            public readonly Type SelectionType;
            public readonly bool ShowIcons;
            public readonly bool ShowOptions;
            public readonly bool SortByName;
            public readonly bool ShowDataTypeHeaders;

            public static Settings Simple => new Settings(Type.NoSelection, true, false, true, false);

            public Settings(Type selectionType, bool showIcons, bool showOptions, bool sortByName, bool showDataTypeHeaders)
            {
                SelectionType = selectionType;
                ShowIcons = showIcons;
                ShowOptions = showOptions;
                SortByName = sortByName;
                ShowDataTypeHeaders = showDataTypeHeaders;
            }
        }

        [SerializeField] private RectTransform _content;

        /// <summary>
        /// Pool of row instances that only grows: rows beyond the current count are hidden rather
        /// than destroyed.
        /// </summary>
        private readonly List<OptionItem> _rows = new List<OptionItem>();
        /// <summary>
        /// Holds at most one item, since selecting one replaces the previous choice.
        /// </summary>
        private readonly List<IMapObjectIdentifier> _selected = new List<IMapObjectIdentifier>();
        private WatchableList<IMapObjectIdentifier> _items;
        private Settings _settings;
        private TMP_InputField _inputField;
        private RectTransform _rectTr;

        public RectTransform RectTr => _rectTr ??= GetComponent<RectTransform>();
        public IEnumerable<IMapObjectIdentifier> SelectedMapObjects => _selected;
        /// <summary>
        /// Number of rows shown after filtering, not the size of the whole list.
        /// </summary>
        public int FullListItemCount { get; private set; }
        public Action OnSelectionChanged;
        public Action OnRefreshed;

        public void Init(WatchableList<IMapObjectIdentifier> items, Settings settings, TMP_InputField inputField = null)
        {
            // Unsubscribing from the previous list first lets Init be called again with a new list
            // without the old one still triggering refreshes.
            if (_items != null) _items.OnValueChanged -= TryRefresh;
            _items = items;
            _settings = settings;
            _items.OnValueChanged += TryRefresh;

            if (inputField != null && inputField != _inputField)
            {
                _inputField = inputField;
                _inputField.onValueChanged.AddListener(_ => TryRefresh());
            }

            TryRefresh();
        }

        /// <summary>
        /// Rebuilds the rows from the list; selected items no longer in it are dropped.
        /// </summary>
        public void TryRefresh()
        {
            if (_items == null) return;

            // Selections that vanished from the list are dropped before rows are built, and
            // listeners hear of it only when something was actually removed.
            if (_selected.RemoveAll(s => !_items.Contains(s)) > 0)
                OnSelectionChanged?.Invoke();

            var filter = _inputField != null ? _inputField.text : string.Empty;
            // Matching is case-insensitive and a null name counts as empty. For example, filter
            // "riv" keeps "River Delta" but not a nameless item, while an empty filter keeps
            // everything.
            IEnumerable<IMapObjectIdentifier> shown = _items.Where(i =>
                string.IsNullOrEmpty(filter) || (i.NameRef ?? string.Empty).IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0);
            if (_settings.SortByName) shown = shown.OrderBy(i => i.NameRef);
            var rows = shown.Select(ToRow).ToArray();

            var container = _content ? _content : RectTr;
            for (var i = 0; i < rows.Length; i++)
            {
                // Rows are created only when the pool runs out: with 5 pooled rows and 7 items,
                // two new rows are added and all 7 are reinitialised.
                if (i == _rows.Count)
                    _rows.Add(Instantiate(UiManager.Instance.PrefabContainer.UiContainer.OptionItemPrefab, container));
                _rows[i].gameObject.SetActive(true);
                _rows[i].Init(rows[i], Alignment.Left);
                _rows[i].SetTheme(ApplicationSettings.Theme.UiStyle);
            }
            // Leftover pooled rows are hidden, so 7 pooled rows and 3 matches leave rows 3 to 6
            // inactive.
            for (var i = rows.Length; i < _rows.Count; i++)
                _rows[i].gameObject.SetActive(false);

            FullListItemCount = rows.Length;
            OnRefreshed?.Invoke();
        }

        public void SetTheme(IUiStyle style)
        {
            // Hidden rows are skipped; TryRefresh applies the current theme to each row as it is
            // reused.
            foreach (var row in _rows.Where(r => r.gameObject.activeSelf))
                row.SetTheme(style);
        }

        private IMenuRow ToRow(IMapObjectIdentifier item)
        {
            var label = item.NameRef ?? string.Empty;
            // Only no-selection rows carry the item's sprite when icons are enabled, and their
            // click does nothing.
            if (_settings.SelectionType == Type.NoSelection)
                return new LabeledAction(label, _settings.ShowIcons ? item.Sprite : null, () => { });

            // The toggle's state is read back from the selection list, so after a refresh it
            // always matches _selected.
            return new LabeledToggleAction(label, selected => SetSelected(item, selected), () => _selected.Contains(item));
        }

        private void SetSelected(IMapObjectIdentifier item, bool selected)
        {
            // A request matching the current state returns early, so no selection event fires for
            // it.
            if (selected == _selected.Contains(item)) return;
            if (selected)
            {
                // Clearing first keeps the selection to a single item.
                _selected.Clear();
                _selected.Add(item);
            }
            else
            {
                _selected.Remove(item);
            }

            OnSelectionChanged?.Invoke();
            // Refreshing rebuilds the rows so that other toggles stop showing as selected.
            TryRefresh();
        }
    }
}

/*
 * Builds a list of OptionItem rows from menu-row data, taking items from a pool and returning them
 * on each rebuild or Clear. InitOptions sets up the pool and the optional search field once,
 * initialises one item per row keyed by that row, rebuilds the layout and applies the current
 * theme. Each item's OnAction is forwarded as OnAnyAction, and OnShowSubMenu is copied onto each
 * item. Typing in the search field hides rows whose label does not contain the text, ignoring
 * case.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Managers;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.OptionsLayout
{
    public class OptionsLayout : MonoBehaviour
    {
        [Header("Optional search-field")]
        [SerializeField] private TMP_InputField _searchField;
        [SerializeField] private Button _clearSearchButton;
        
        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());

        /// <summary>
        /// Maps each shown row to its item; because rows are keys, passing the same row object
        /// twice to InitOptions throws on Add.
        /// </summary>
        private readonly Dictionary<IMenuRow, OptionItem> _activeItems = new();
        /// <summary>
        /// Static, so the prefab is fetched from the UI manager once and shared by every layout.
        /// </summary>
        private static OptionItem _itemPrefab;

        private Pool<OptionItem> _itemsPool;


        /// <summary>
        /// Height given to clickable rows; it must be set before InitOptions to take effect.
        /// </summary>
        public float RowHeight { get; set; } = 16;

        public Action<PopupPanel> OnShowSubMenu;
        public Action OnAnyAction;

        bool _baseInited;

        static OptionItem ItemPrefab => _itemPrefab ??= AppManagers.UiManager.Instance.PrefabContainer.UiContainer.OptionItemPrefab;

        void InitBase()
        {
            if (_baseInited) return;
            _baseInited = true;
            
            // New items are created under this layout. Taken items are shown and moved last, so
            // sibling order follows row order; returned items are hidden.
            _itemsPool = new Pool<OptionItem>(() => Instantiate(ItemPrefab, RectTr),
                i =>
                {
                    i.gameObject.SetActive(true);
                    i.transform.SetAsLastSibling();
                },
                i => { i.gameObject.SetActive(false); });
            
            // When the search field is assigned, the clear button is used without a check.
            if (_searchField)
            {
                _searchField.onValueChanged.AddListener(SearchOptions);
                _clearSearchButton.onClick.AddListener(ClearSearch);
            }
        }

        public void InitOptions(IEnumerable<IMenuRow> rows)
        {
            InitBase();
            // Returns the previous items to the pool and resets any search before the new rows are
            // added.
            Clear();

            foreach (var rowData in rows)
            {
                var item = _itemsPool.Get().Init(rowData, default, RowHeight);
                // Assigned rather than added, so an item reused from the pool drops its previous
                // handler.
                item.OnShowSubMenu = OnShowSubMenu;
                // Unsubscribing first keeps a reused item from raising OnAnyAction twice.
                item.OnAction -= RaiseAnyAction;
                item.OnAction += RaiseAnyAction;
                _activeItems.Add(rowData, item);
            }

            // Forces layout at once so row positions are correct in the same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);

            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        public void SetTheme(IUiStyle style)
        {
            foreach (var item in _activeItems.Values)
            {
                item.SetTheme(style);
            }

            if (_searchField)
            {
                _searchField.StyleInputField(style);
                _clearSearchButton.StyleButton(style, SelectableStyle.Icon, true);
            }
        }

        void RaiseAnyAction() => OnAnyAction?.Invoke();
        void ClearSearch() => SearchOptions(string.Empty);
        void SearchOptions(string searchText)
        {
            var isEmpty = searchText.IsNullOrWhitespace();
            // Written back without notify, so ClearSearch empties the field without re-entering
            // this method.
            _searchField.SetTextWithoutNotify(searchText);
            _clearSearchButton?.gameObject.SetActive(!isEmpty);
  
            foreach (var row in _activeItems)
            {
                // Example: searching "LOG" matches a row labelled "Well logs"; empty or
                // whitespace-only text shows every row.
                bool hasMatch = isEmpty || row.Key.Label.ToLower().Contains(searchText.ToLower());
                row.Value.gameObject.SetActive(hasMatch);
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
        }

        public void Clear()
        {
            // Items go back to the pool, and are hidden, before the map is emptied.
            _activeItems.Values.ReturnToPool(_itemsPool);
            _activeItems.Clear();
            if (_searchField)
            {
                ClearSearch();
            }
        }
    }
}

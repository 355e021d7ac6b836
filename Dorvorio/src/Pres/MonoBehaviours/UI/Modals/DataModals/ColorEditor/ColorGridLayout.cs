/*
 * Shows a name-sorted grid of pooled colored legend items with an optional case-insensitive
 * search. BaseInit builds the pool and search listeners once. Each InitLayout overload clears the
 * grid and refills _activeItems in name order, while AddToColorGrid appends one item after those
 * already shown. GetSingleActiveItem, SearchOptions and GetActiveLegendItems all read that same
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.ColorLegends;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Sirenix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor
{
    /// <summary>
    ///   Layout for displaying list of colors along with corresponding label
    ///   Automatically uses the grid layout components on window resize to fit in as many columns as possible
    ///   Can optionally add a search functionality for convenience, if the search-field components are wired up
    /// </summary>
    public class ColorGridLayout : MonoBehaviour
    {
        private readonly List<ColorLegendItem> _activeItems = new List<ColorLegendItem>();

        [SerializeField]
        private ColorLegendItem _itemPrefab;

        private Pool<ColorLegendItem> _itemPool;
        private RectTransform _rectTr;

        public RectTransform RectTr => _rectTr ??= gameObject.GetComponent<RectTransform>();

        [Header("Optional search-field")]
        [SerializeField] private TMP_InputField _searchField;
        [SerializeField] private Button _clearSearchButton;
        
        // Track whether shared base calls have been initialized
        private bool _baseInited;

        /// <summary>
        /// Guarded by _baseInited, so repeated InitLayout or AddToColorGrid calls reuse one pool
        /// and register the search listeners only once.
        /// </summary>
        private void BaseInit()
        {
            if (_baseInited)
            {
                return;
            }

            _baseInited = true;

            _itemPool = new Pool<ColorLegendItem>(
                () => Instantiate(_itemPrefab, RectTr),
                _ => { },
                i => i.gameObject.SetActive(false)
            );

            if (_searchField)
            {
                _searchField.onValueChanged.AddListener(SearchOptions);
                _clearSearchButton.onClick.AddListener(ClearSearch);
            }
        }

        public void InitLayout(Dictionary<Guid, NamedColor> colors, List<bool> isEditable = null)
        {
            BaseInit();
            Clear();
            // isEditable is read by position after this sort, so with colors Red and Blue,
            // isEditable[0] applies to Blue. It needs at least one entry per color.
            colors = colors
                .OrderBy(x => x.Value.Name)
                .ToDictionary(pair => pair.Key, pair => pair.Value);

            var values = colors.Values.ToArray();
            var keys = colors.Keys.ToArray();
            for (int i = 0; i < colors.Count(); i++)
            {
                var item = _itemPool.Get();
                item.Init(values[i], string.Empty, (isEditable != null) && isEditable[i], keys[i]);
                // Putting each item last keeps sibling order in name order, even for items reused
                // from the pool.
                item.RectTr.SetAsLastSibling();
                item.gameObject.SetActive(true);
                _activeItems.Add(item);
            }
        }

        /// <summary>
        /// Unlike the search, this compares labels exactly and case-sensitively. It returns the
        /// first match, or null when no item has that label.
        /// </summary>
        public ColorLegendItem GetSingleActiveItem(string attributeValueName)
        {
            return _activeItems.FirstOrDefault(item => string.Equals(item.GetLabelText(), attributeValueName));
        }
        public void InitLayout(List<NamedColor> colors, List<bool> isEditable = null)
        {
            BaseInit();
            Clear();
            // Items from a plain list have no key, so each gets Guid.Empty.
            colors = colors.OrderBy(x => x.Name).ToList();
            for (int i = 0; i < colors.Count(); i++)
            {
                var item = _itemPool.Get();
                item.Init(colors[i], string.Empty, (isEditable != null) && isEditable[i], Guid.Empty);
                item.RectTr.SetAsLastSibling();
                item.gameObject.SetActive(true);
                _activeItems.Add(item);
            }
        }

        public void SetTheme(IUiStyle style)
        {
            foreach (var item in _activeItems)
            {
                item.SetTheme(style);
            }

            if (_searchField)
            {
                _searchField.StyleInputField(style);
                _clearSearchButton.StyleButton(style, SelectableStyle.Icon);
            }
        }

        private void ClearSearch() => SearchOptions(string.Empty);

        /// <summary>
        /// Whitespace-only text shows all items; otherwise a lowercase substring match decides, so
        /// "bl" keeps Blue and hides Red. Setting the field text without notification lets
        /// ClearSearch update the box without calling back into this method.
        /// </summary>
        private void SearchOptions(string searchText)
        {
            var searchEmpty = searchText.IsNullOrWhitespace();

            _searchField.SetTextWithoutNotify(searchText);

            _clearSearchButton?.gameObject.SetActive(!searchEmpty);

            foreach (var item in _activeItems)
            {
                var show = searchEmpty || item.GetLabelText().ToLower().Contains(searchText.ToLower());
                item.gameObject.SetActive(show);
            }

            // Rebuilding immediately makes the grid close the gaps left by hidden items in this
            // frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
        }

        /// <summary>
        /// Can be called before any InitLayout because it runs BaseInit itself. The item is not
        /// sorted in, so it appears at the end of the grid whatever its name. The caller gets the
        /// item back to adjust further.
        /// </summary>
        public ColorLegendItem AddToColorGrid(NamedColor namedColor, bool isEditable)
        {
            BaseInit();
            var item = _itemPool.Get();
            item.Init(namedColor, string.Empty, isEditable, Guid.Empty);
            item.RectTr.SetAsLastSibling();
            item.gameObject.SetActive(true);
            _activeItems.Add(item);

            return item;
        }

        public IEnumerable<ColorLegendItem> GetActiveLegendItems() => _activeItems;

        public void Clear() => _activeItems.ReturnToPoolAndClear(_itemPool);
    }
}

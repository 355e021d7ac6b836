/*
 * Shows a name-sorted vertical list of pooled colored legend items, positioned by a
 * FlexVerticalLayout on the same GameObject, with an optional case-insensitive search. Each
 * InitLayout overload first runs BaseInit, which builds the pool and hooks up the search listeners
 * once. It then clears the current items and refills _activeItems. SearchOptions and
 * RemoveFromMissingColorGrid then act only on _activeItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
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
    ///   Arranges the items with a flexible vertical layout
    ///   Can optionally add a search functionality for convenience, if the search-field components are wired up
    /// </summary>
    public class ColorFlexGridLayout : MonoBehaviour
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
        /// The flag makes the body run once per component, so a second InitLayout neither builds a
        /// new pool nor adds the search listeners again, which would make every keystroke filter
        /// twice.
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

            // A wired search field needs _clearSearchButton as well, because its listener is added
            // without a check.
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
            // Values and keys come from the same rebuilt dictionary, so index i of both arrays is
            // one entry. isEditable is read by that sorted position: with Red and Blue,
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
                // Moving each item to the end keeps sibling order equal to name order, even when
                // the pool hands back an item used before.
                item.RectTr.SetAsLastSibling();
                item.gameObject.SetActive(true);
                _activeItems.Add(item);
            }
        }

        /// <summary>
        /// A null isEditable makes every item non-editable. Items get Guid.Empty because a plain
        /// list carries no keys.
        /// </summary>
        public void InitLayout(List<NamedColor> colors, List<bool> isEditable = null)
        {
            BaseInit();
            Clear();
            colors = colors.OrderBy(x => x.Name).ToList();
            for (var i = 0; i < colors.Count(); i++)
            {
                var item = _itemPool.Get();
                item.Init(colors[i], string.Empty, (isEditable != null) && isEditable[i], Guid.Empty);
                item.transform.SetParent(_rectTr);
                item.gameObject.SetActive(true);
                _activeItems.Add(item);
            }
 
            
            // The FlexVerticalLayout positions the items passed to it, so it receives the whole
            // active list after each rebuild.
            GetComponent<FlexVerticalLayout>().SetChildren(_activeItems.Select(i => RectTransformExtensions.RectTr(i)).ToArray(), true);
            
            
            GetComponent<FlexVerticalLayout>().SetLayoutDirty();
            InputHandler.Instance.CallTimer(0.5f, GetComponent<FlexVerticalLayout>().SetLayoutDirty);
        }

        /// <summary>
        /// Styles only the items present at the time of the call.
        /// </summary>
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

        /// <summary>
        /// Compares labels ignoring case and removes only the first match; an unknown value changes
        /// nothing. The item is hidden and dropped from _activeItems, so later searches no longer
        /// show it.
        /// </summary>
        public void RemoveFromMissingColorGrid(string attributeValue)
        {
            var item = _activeItems.FirstOrDefault(i => string.Equals(i.GetLabelText(), attributeValue, StringComparison.OrdinalIgnoreCase));

            if (item != null)
            {
                item.gameObject.SetActive(false);
                _activeItems.Remove(item);
            }
        }

        private void ClearSearch() => SearchOptions(string.Empty);

        /// <summary>
        /// Whitespace-only text counts as empty and shows every item. Otherwise matching is a
        /// lowercase substring test, so "re" keeps Red and Green and hides Blue.
        /// </summary>
        private void SearchOptions(string searchText)
        {
            var searchEmpty = searchText.IsNullOrWhitespace();

            // Writing the text back without notification lets ClearSearch update the box without
            // re-entering this method through onValueChanged.
            _searchField.SetTextWithoutNotify(searchText);

            _clearSearchButton?.gameObject.SetActive(!searchEmpty);

            foreach (var item in _activeItems)
            {
                var show = searchEmpty || item.GetLabelText().ToLower().Contains(searchText.ToLower());
                item.gameObject.SetActive(show);
            }

            // An immediate rebuild makes hidden items stop taking space in the same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
        }
        /// <summary>
        /// Returns the live list rather than a copy, including items hidden by the search.
        /// </summary>
        public IEnumerable<ColorLegendItem> GetActiveLegendItems() => _activeItems;
 

        public void Clear() => _activeItems.ReturnToPoolAndClear(_itemPool);
    }
}

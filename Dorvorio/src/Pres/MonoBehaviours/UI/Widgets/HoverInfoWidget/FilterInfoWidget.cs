/*
 * Shows which filters are active as a short list of icon-and-label rows, redrawn from scratch each
 * time the filter manager reports a toggle. A refresh first returns every shown row to a pool,
 * then asks the content manager for all data types to decide between a "no filters" placeholder
 * and the list. When filters exist, one pooled row is taken per active filter, up to a cap, and a
 * trailing "And N more" line covers the rest. The pool and the list of shown rows are the shared
 * state: rows leave the pool in the build step and go back at the start of the next refresh.
 */
using System.Collections.Generic;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Util;
using Dorvorio.Models.ApplicationSettings.Layout;
using Dorvorio.Pres.Content;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using MapObject = Dorvorio.Pres.MapObjects.MapObject;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets.HoverInfoWidget
{
    public class FilterInfoWidget : UiWidget
    {
        [SerializeField] private Image _backgroundImage;
        [SerializeField] private TMP_Text _cappedDisplayText;
        [SerializeField] private TMP_Text _noActiveFilterIndicator;
        [SerializeField] private TMP_Text _header;
        [SerializeField] private RectTransform _itemsContainer;
        
        [Header("Prefabs")]
        [SerializeField] private LabeledSymbol _itemPrefab;
        
        /// <summary>
        /// Reuses row instances across refreshes; it is created in InitWidget, so no refresh may
        /// run before that.
        /// </summary>
        private Pool<LabeledSymbol> _itemPool;
        /// <summary>
        /// Rows currently on screen, in display order; ClearItems empties it at the start of each
        /// refresh.
        /// </summary>
        private readonly List<LabeledSymbol> _activeItems = new List<LabeledSymbol>();
        /// <summary>
        /// Upper bound on rows shown; with 8 active filters, 5 rows appear and the capped text
        /// reads "And 3 more".
        /// </summary>
        private int _maxDisplayCount = 5;

        /// <inheritdoc />
        protected override RectTransform ClosingTarget => MainCanvas.MainTaskbar.MenuBar.GetMenuButton("Widgets");

        private FilterManager FilterManager => FilterManager.Instance;

        /// <inheritdoc />
        protected override UiWidget InitWidget()
        {
            // Every toggle rebuilds the whole list rather than patching one row.
            FilterManager.OnFilterToggled += RefreshActiveFilters;
            
            // Starting state is the empty view; RefreshActiveFilters below switches it to the list
            // if filters are already active.
            _cappedDisplayText.gameObject.SetActive(false);
            _header.gameObject.SetActive(false);
            _itemsContainer.gameObject.SetActive(false);
            _noActiveFilterIndicator.gameObject.SetActive(true);
            // New rows are parented under _itemsContainer, the get action does nothing so
            // SetLabeledSymbol activates each row itself, and release hides the row instead of
            // destroying it.
            _itemPool = new Pool<LabeledSymbol>(
                () => Instantiate(_itemPrefab, _itemsContainer),
                _ => { },
                i => i.gameObject.SetActive(false));
            // Theme is applied before the first refresh builds any rows.
            SetThemeInherited(ApplicationSettings.Theme.UiStyle);
            RefreshActiveFilters();
            return this;
        }

        /// <inheritdoc />
        protected override void SetThemeInherited(IUiStyle style)
        {
            _backgroundImage.color = style.WidgetBackgroundColor;
            _backgroundImage.sprite = style.UiElements.ButtonFill;
            _backgroundImage.type = Image.Type.Sliced;
            _cappedDisplayText.StyleText(TextType.Regular);
            _noActiveFilterIndicator.StyleText(TextType.Regular);
            _noActiveFilterIndicator.SetAlpha(.5f);

            foreach (LabeledSymbol item in _activeItems)
            {
                item.SetTheme(style);
            }
        }

        private void RefreshActiveFilters()
        {
            ClearItems();
            var activeDataTypes = new List<DataType>();
            // Reset on every refresh so the placeholder always carries this wording when it is
            // shown.
            _noActiveFilterIndicator.text = "No filters applied";
            // Only the presence of active filters is decided here, per data type; the rows
            // themselves come from GetActiveFilterInfo below.
            foreach (DataTypeContent dataTypeContent in ContentManager.Instance.AllDataTypeContents)
            {
                if (FilterManager.GetActiveFilterCount(dataTypeContent.DataType) > 0)
                {
                    activeDataTypes.Add(dataTypeContent.DataType);
                }
            }

            // Nothing active: show the placeholder, hide header and container, and skip building
            // rows.
            if (activeDataTypes.Count == 0)
            {
                _noActiveFilterIndicator.gameObject.SetActive(true);
                _header.gameObject.SetActive(false);
                _itemsContainer.gameObject.SetActive(false);
                return;
            }

            _noActiveFilterIndicator.gameObject.SetActive(false);
            _header.gameObject.SetActive(true);
            _itemsContainer.gameObject.SetActive(true);

            var activeFilters = FilterManager.GetActiveFilterInfo();
            // Each filter adds one row, then the count is checked, so the loop stops right after
            // the row that reaches the cap.
            foreach (var filterInfo in activeFilters)
            {
                SetLabeledSymbol(filterInfo);

                // Equality is enough because ClearItems left the list empty and each pass adds
                // exactly one row.
                if (_activeItems.Count == _maxDisplayCount)
                {
                    break;
                }
            }

            // Example: 6 filters with a cap of 5 gives true and "And 1 more"; exactly 5 gives
            // false and hides the text.
            bool isDisplayCapped = activeFilters.Count > _maxDisplayCount;
            _cappedDisplayText.gameObject.SetActive(isDisplayCapped);
            if (isDisplayCapped)
            {
                _cappedDisplayText.text = $"And {activeFilters.Count - _maxDisplayCount} more";
                // Moves the text to the end of its parent's children so a layout group places it
                // after the rows.
                _cappedDisplayText.rectTransform.SetAsLastSibling();
            }

            // Rebuilds the layout now, so the widget's size matches the new rows in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
        }

        private void SetLabeledSymbol(ActiveFilterInfo activeFilterInfo)
        {
            // The sprite is looked up by the data type's enum name as a string.
            Sprite sprite = activeFilterInfo.DataType.ToString().TryGetSprite();
            // Label is the filter name with its result count, for example "Roads (12)".
            var iconLabelPair = new IconLabelPair($"{activeFilterInfo.Name} ({activeFilterInfo.ResultCount})", sprite);
            LabeledSymbol activeObject = _itemPool.Get().Init(iconLabelPair);
            activeObject.gameObject.SetActive(true);

            _activeItems.Add(activeObject);
        }

        private void ClearItems()
        {
            // Hands all shown rows back to the pool and empties the list, so the next build starts
            // from zero.
            _activeItems.ReturnToPoolAndClear(_itemPool);
        }

        /// <inheritdoc />
        public override WidgetPrefs GetDefaultPrefs()
        {
            return new WidgetPrefs(true, false, Vector2.zero);
        }
    }
}

/*
 * Shows a list of text labels as a selectable picker built from pooled item visuals. SetLayout
 * creates the pool and fit-width setting once, hands the current visuals back to the pool, then
 * lets the base InitLayout draw a visual per label through GetAndInitUiItem and register it. After
 * that it lays out the children and applies the current theme.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput
{
    /// <summary>
    /// A plain text picker. Items are always built without icons.
    /// </summary>
    public class ListSelectionInput : AbstractListSelectionInput<IconLabelPair, IconTextItem>
    {
        [SerializeField] private FlexVerticalLayout _layout;

        [SerializeField] private Image _bg;

        [Space]
        private Pool<IconTextItem> _itemPool;
        [SerializeField] private IconTextItem _itemPrefab;

        public bool UseFitWidth;
        public float FitWidth;
        
        /// <summary>
        /// When this is set, an item may be placed under another parent than _layout, for example
        /// to group items.
        /// </summary>
        public Func<IconLabelPair, RectTransform> GetParentOverride;

        private void BaseInit()
        {
            // The early return means later changes to UseFitWidth or FitWidth are not passed to
            // the layout by this method.
            if (_itemPool != null) return;
            _itemPool = new Pool<IconTextItem>(() => Instantiate(_itemPrefab, _layout.RectTr), i => { },
                i => i.gameObject.SetActive(false));
            _layout.SetUseFitWidth(UseFitWidth, FitWidth);
        }

        public void SetLayout(IEnumerable<string> labels) { SetLayout(labels.Select(l => new IconLabelPair(l, null)).ToArray()); }

        public void SetLayout(IconLabelPair[] labels)
        {
            BaseInit();
            // This runs before InitLayout because InitLayout clears UiItems, after which the old
            // visuals could no longer be found.
            UiItems.Values.ReturnToPool(_itemPool);

            InitLayout(labels);


            // Unlike DataTypeSelectionInput, this runs in the same frame.
            _layout.SetChildrenAuto(true);

            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        protected override IconTextItem GetAndInitUiItem(IconLabelPair item)
        {
            // The icon is always null here.
            var uiItem = _itemPool.Get().Init(null, item.Label);
            uiItem.RectTr.SetParent(GetParent(item));
            // Reused visuals are moved to the end so their order follows the order of the labels.
            uiItem.transform.SetAsLastSibling();
            return uiItem;
        }

        private RectTransform GetParent(IconLabelPair item)
        {
            return GetParentOverride != null ? GetParentOverride(item) : _layout.RectTr;
        }

        /// <summary>
        /// Only the background and the registered items are restyled.
        /// </summary>
        public void SetTheme(IUiStyle style)
        {
            _bg.color = style.UiDark;

            foreach (var item in UiItems.Values)
            {
                item.SetTheme(style);
            }
        }
    }
}

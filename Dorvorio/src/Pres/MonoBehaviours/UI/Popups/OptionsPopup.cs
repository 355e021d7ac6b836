/*
 * Shows a popup menu built from a list of menu rows, drawing one pooled item per row. Init builds
 * the pool on first use, returns the previous rows to it through Clear, fetches a fresh item for
 * each row and wires its submenu and action callbacks, then applies the current UI theme. The pool
 * and the active-item list are shared between Init and Clear, and rows are recycled only through
 * Clear.
 */
using System.Collections.Generic;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.MonoBehaviours.UI.Components.OptionsLayout;
using Dorvorio.Startup;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Popups
{
    public class OptionsPopup : PopupPanel
    {
        /// <summary>
        /// Static, so the prefab lookup runs once and is shared by every options popup.
        /// </summary>
        private static OptionItem _itemPrefab;

        private static OptionItem ItemPrefab
        {
            get { return _itemPrefab ?? (_itemPrefab = UiManager.Instance.PrefabContainer.UiContainer.OptionItemPrefab); }
        }

        private readonly List<OptionItem> _activeItems = new List<OptionItem>();
        private Pool<OptionItem> _itemsPool;
        /// <summary>
        /// Guards InitBase so the pool is built once per popup instance, however many times Init
        /// runs.
        /// </summary>
        private bool _baseInited;

        public float Width
        {
            get { return RectTr.sizeDelta.x; }
            set { RectTr.SetDeltaWidth(value); }
        }

        private void InitBase()
        {
            if (_baseInited)
                return;
            _baseInited = true;
            // Items are created under this popup's RectTransform. Moving a fetched item to the
            // last sibling keeps items in the order Init requests them, and deactivating an item
            // is how it is parked.
            _itemsPool = new Pool<OptionItem>(() => Instantiate(ItemPrefab, RectTr), item =>
            {
                item.gameObject.SetActive(true);
                item.transform.SetAsLastSibling();
            }, item =>
            {
                item.gameObject.SetActive(false);
            });
        }

        public OptionsPopup Init(IEnumerable<IMenuRow> rows, Alignment alignment = Alignment.Left)
        {
            InitBase();
            PreferredAlignment = alignment;
            Clear();
            foreach (var row in rows)
            {
                var optionItem = _itemsPool.Get().Init(row, PreferredAlignment, 16f);
                optionItem.OnShowSubMenu = SetChildPopup;
                _activeItems.Add(optionItem);
                // Toggle rows get no action, so the menu stays open after a toggle. Any other row
                // type force-hides the popup when activated.
                optionItem.OnAction = row.RowType != MenuRowType.ToggleAction ? () => SetVisibleForced(false, true) : null;
            }
            SetThemeInherited(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            // Passing true includes inactive children, so parked pooled items get the theme too.
            foreach (var menuItem in RectTr.GetComponentsInChildren<OptionItem>(true))
                menuItem.SetTheme(style);
        }

        public List<OptionItem> GetActiveOptionItem()
        {
            return _activeItems;
        }

        private void Clear()
        {
            foreach (var activeItem in _activeItems)
                _itemsPool.Return(activeItem);
            _activeItems.Clear();
        }
    }
}

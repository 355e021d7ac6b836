/*
 * Shows a list of label rows as LabeledSymbol items taken from a pool and parented under this
 * object's RectTransform. InitOptions returns the previous rows to the pool, fetches one item per
 * row in order, forces a layout rebuild and applies the current theme. The active list and the
 * pool are passed into each item's BaseInit, and Clear hands every active item back.
 */
using System.Collections.Generic;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Pres.Theme;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AppManagers = Dorvorio.Core.Managers.AppManagers;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility
{
    public class LabeledSymbolLayout : MonoBehaviour
    {
        private RectTransform _rectTr;

        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());

        public float RowHeight { get; set; } = 16f;

        private static LabeledSymbol _itemPrefab;
        /// <summary>
        /// Cached in a static field, so every layout shares one prefab reference, looked up on
        /// first use.
        /// </summary>
        private static LabeledSymbol ItemPrefab => _itemPrefab ?? (_itemPrefab = AppManagers.UiManager.Instance.PrefabContainer.UiContainer.LabeledSymbolPrefab);

        private Pool<LabeledSymbol> _itemsPool;
        private readonly List<LabeledSymbol> _activeItems = new List<LabeledSymbol>();

        private bool _baseInited;

        private void InitBase()
        {
            if (_baseInited)
                return;
            _baseInited = true;

            // New items are created under RectTr and given the pool and active list; on get they
            // are reactivated and moved last so sibling order follows row order; on return they
            // are only deactivated.
            _itemsPool = new Pool<LabeledSymbol>(() => Instantiate(ItemPrefab, RectTr)
                .BaseInit(LabeledSymbol.FitWidthSetting.FitParent, _itemsPool, _activeItems),
                i =>
                {
                    i.gameObject.SetActive(true);
                    i.transform.SetAsLastSibling();
                },
                i =>
                {
                    i.gameObject.SetActive(false);
                });
        }

        public void InitOptions(IEnumerable<ILabelPair> rows)
        {
            InitBase();

            // Returns the previous rows first, so repeated calls reuse items instead of stacking
            // them.
            Clear();

            foreach (var row in rows)
            {
                var item = _itemsPool.Get().Init(row, null);
                
                _activeItems.Add(item);
            }
            
            // Rebuilds now so sizes are correct in the same frame rather than after the next
            // layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
            SetTheme(Startup.ApplicationSettings.Theme.UiStyle);
        }
        
        public void SetTheme(IUiStyle style)
        {
            foreach (var item in _activeItems)
            {
                item.SetTheme(style);
            }
        }

        public void Clear()
        {
            // The list is emptied after returning its items; without it the same items would be
            // returned again on the next Clear.
            _activeItems.ReturnToPool(_itemsPool);
            _activeItems.Clear();
        }
    }
}

/*
 * A selection list of DataType values shown as pooled IconTextItem rows inside a serialized
 * FlexVerticalLayout limited to MaxWidth. BaseInit runs once to create the pool, set the fit width
 * and relay layout height changes through OnLayoutRebuilt. SetLayout returns the previous rows to
 * the pool, registers the new types, defers child sizing to a later frame and applies the theme.
 */
using System;
using DataType = Dorvorio.Shared.Models.Internal.DataManagement.DataType;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Components.ListSelectionInput
{
    public class DataTypeSelectionInput : AbstractListSelectionInput<DataType,
        IconTextItem>
    {
        [SerializeField] private FlexVerticalLayout _layout;
        [SerializeField] private Image _bg;
        /// <summary>
        /// Read only once, when BaseInit first runs.
        /// </summary>
        public float MaxWidth = 500;

        [Space]
        private Pool<IconTextItem> _itemPool;
        [SerializeField] private IconTextItem _itemPrefab;
        
        public Action OnLayoutRebuilt;

        private void BaseInit()
        {
            if (_itemPool != null) return;
            _itemPool = new Pool<IconTextItem>(() => Instantiate(_itemPrefab, _layout.RectTr), i => { },
                i => i.gameObject.SetActive(false));
            _layout.SetUseFitWidth(true, MaxWidth);
            // Subscribed only once, because BaseInit returns early after the pool exists.
            _layout.OnHeightChanged += _ =>
            {
                OnLayoutRebuilt?.Invoke();
            };
        }

        public void SetLayout(DataType[] dataTypes)
        {
            BaseInit();
            // Rows are returned to the pool before InitLayout clears UiItems.
            LayoutUiItems.ReturnToPool(_itemPool);

            InitLayout(dataTypes);

            
            // Child sizing is deferred through InputHandler.CallNextFrame.
            InputHandler.Instance.CallNextFrame(() => _layout.SetChildrenAuto(true), 1);

            SetTheme(ApplicationSettings.Theme.UiStyle);
        }

        protected override IconTextItem GetAndInitUiItem(DataType item)
        {
            // Icon and label come from DataType's Sprite and Name extension methods.
            var uiItem = _itemPool.Get().Init(item.Sprite(), item.Name());
            uiItem.transform.SetAsLastSibling();

            return uiItem;
        }

        public void SetTheme(IUiStyle style)
        {
            _bg.color = style.UiDark;

            foreach (var item in LayoutUiItems)
            {
                item.SetTheme(style);
            }
        }
    }
}

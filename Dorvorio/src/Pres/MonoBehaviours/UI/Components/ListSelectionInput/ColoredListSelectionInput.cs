/*
 * A concrete selection list for ColorLabelPair values, built from pooled ColorTextItem chips. A
 * FlexVerticalLayout component on the same object selects the Flex mode; without one the Custom
 * mode uses this RectTransform with Unity's layout rebuild. SetLayout creates the pool and layout
 * reference once, returns old chips to the pool, registers the new items, applies an optional
 * initial selection, rebuilds the layout and applies the theme.
 */
using System;
using Dorvorio.Core.Util;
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
    /// <summary>
    /// List of colored items. Can be setup to use a Unity Layout or a
    /// maintaining a "manual" layout.
    /// </summary>
    public class ColoredListSelectionInput : AbstractListSelectionInput<ColorLabelPair, ColorTextItem>
    {
        public bool IgnoreColorAlpha { get; set; }

        [Header("Flex layout options")]
        public bool UseFitWidth;
        /// <summary>
        /// UseFitWidth and FitWidth are read only when InitLayoutRef runs, so later changes are not
        /// passed to the flex layout.
        /// </summary>
        public float FitWidth;

        private enum LayoutType
        {
            Flex,
            Custom
        }

        [SerializeField, Space] private Image _bg;

        [Space]
        private Pool<ColorTextItem> _itemPool;
        [SerializeField] private ColorTextItem _itemPrefab;

        private LayoutType _layoutType;
        private RectTransform _layout;
        private RectTransform Layout => _layout ?? InitLayoutRef();
        private FlexVerticalLayout _flexLayout;
        /// <summary>
        /// Applied to the flex layout only inside InitLayoutRef, so SetForcedFlexLayoutItemHeight
        /// must be called before the first SetLayout to take effect; the Custom mode ignores it.
        /// </summary>
        private float? _queuedFlexLayoutForcedItemHeight;

        public void SetForcedFlexLayoutItemHeight(float height)
        {
            _queuedFlexLayoutForcedItemHeight = height;
        }

        private RectTransform InitLayoutRef()
        {
            _flexLayout = GetComponent<FlexVerticalLayout>();
            // Unity's object bool check, false when no FlexVerticalLayout is attached.
            if (_flexLayout)
            {
                _layoutType = LayoutType.Flex;
                _layout = _flexLayout.RectTr;
                _flexLayout.ForceItemHeight = _queuedFlexLayoutForcedItemHeight;
                _flexLayout.SetUseFitWidth(UseFitWidth, FitWidth);
            }
            else
            {
                _layoutType = LayoutType.Custom;
                _layout = RectTr;
            }

            return _layout;
        }

        private void BaseInit()
        {
            // The guard makes pool creation, and the InitLayoutRef call here, happen only once.
            if (_itemPool != null) return;
            InitLayoutRef();
            // Chips are created under Layout, nothing is done when one is taken, and a returned
            // chip is deactivated; RegisterItem activates it again.
            _itemPool = new Pool<ColorTextItem>(() => Instantiate(_itemPrefab, Layout), i => { },
                i => i.gameObject.SetActive(false));
        }

        public void SetLayout(ColorLabelPair[] labels, ColorLabelPair[] initialSelection = null)
        {
            BaseInit();
            // Chips go back to the pool before InitLayout empties UiItems, since InitLayout itself
            // only forgets them.
            Clear();

            InitLayout(labels);
            // Entries in initialSelection that are not among the labels are ignored.
            if (initialSelection != null) SetSelected(initialSelection, false);

            if (_layoutType == LayoutType.Flex)
            {
                _flexLayout.SetChildrenAuto(true);
            }

            // Flex mode only marks the layout dirty; Custom mode rebuilds it at once.
            RebuildLayout();

            
            // A second rebuild is scheduled through InputHandler.CallNextFrame in addition to the
            // immediate one.
            InputHandler.Instance.CallNextFrame(RebuildLayout, 1);

            SetTheme(ApplicationSettings.Theme.UiStyle);
            
        }

        protected override ColorTextItem GetAndInitUiItem(ColorLabelPair item)
        {
            // Only the chip's displayed color is made opaque; InitLayout still registers the
            // original pair as the key, so selection and lookups use the unmodified value.
            // Color.clear is left as it is.
            if (IgnoreColorAlpha && item.Color != Color.clear && item.Color.a < 1)
            {
                var newColor = ColorTools.Alpha(item.Color, 1);
                item = new ColorLabelPair(item.Label, newColor);
            }
            
            var uiItem = _itemPool.Get().Init(item);
            uiItem.RectTr.SetParent(Layout);
            // Keeps sibling order equal to registration order.
            uiItem.transform.SetAsLastSibling();

            return uiItem;
        }

        public void SetTheme(IUiStyle style)
        {
            if (_bg)
            {
                _bg.color = style.UiDark;
            }

            foreach (var item in UiItems.Values)
            {
                item.SetTheme(style);
            }
        }

        public void RebuildLayout()
        {
            switch (_layoutType)
            {
                case LayoutType.Flex:
                    _flexLayout.SetLayoutDirty();
                    break;
                case LayoutType.Custom:
                    LayoutRebuilder.ForceRebuildLayoutImmediate(Layout);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void Clear()
        {
            // Must run before ClearRegisteredItemsAndSelection, which empties UiItems and would
            // lose track of the chips.
            ListExtensions.ReturnToPool(UiItems.Values, _itemPool);

            ClearRegisteredItemsAndSelection();
        }
    }
}

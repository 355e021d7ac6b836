/*
 * Builds the legend panel for one palette. InitBase must be called first to supply the pools;
 * InitPalette then fills the rows with ColorLegendItems, and InitLayers adds one tint button per
 * sub-layer. The chosen tint button picks the sub-layer whose saturation and opacity tint every
 * row. The palette subscribes to that layer's watchable settings, so later changes to them retint
 * the rows. Clear returns rows and buttons to their pools and drops the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Watchables;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours.Map;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.UI.Components;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.ColorLegends
{
    public class ColorLegendPalette : MonoBehaviour
    {
        [SerializeField] private Image _colorIcon;
        [SerializeField] private TMP_Text _paletteLabel;
        [SerializeField] private TMP_Text _tintLabel;

        [SerializeField] private Button _noTintButton;
        [SerializeField] FlexVerticalLayout _layerTintContainer;
        [SerializeField] private RectTransform _colorItemsContainer;

        /// <summary>
        /// Keyed by layer so InitLayers can find the new button for the layer that was tinting
        /// before.
        /// </summary>
        private readonly Dictionary<SubLayer, LayerTintButton> _activeLayerButtons
            = new Dictionary<SubLayer, LayerTintButton>();

        public List<ColorLegendItem> _activeColorItems = new List<ColorLegendItem>();

        private string PaletteName { get; set; }

        private Pool<LayerTintButton> _layerTintButtonPool;
        private Pool<ColorLegendItem> _itemsPool;

        /// <summary>
        /// Null means no tint, so SetTints uses full saturation and opacity.
        /// </summary>
        private SubLayer _currentTintLayer;
        private Button _currentTintButton;

        private Action _onDestroying;

        public ColorLegendPalette InitBase(
            Pool<ColorLegendItem> itemsPool,
            Pool<LayerTintButton> layerTintPool)
        {
            _itemsPool = itemsPool;
            _layerTintButtonPool = layerTintPool;

            _layerTintContainer.Spacing = Vector2.one * 3f;
            _layerTintContainer.Padding = new RectOffset(5, 0, 5, 5);
            return this;
        }

        public ColorLegendPalette InitPalette(string paletteName, IEnumerable<NamedColor> colors, Action<string, string, Color> attributeValueCustomColor)
        {
            if (paletteName.EndsWith("theme", StringComparison.Ordinal))
            {
                // For a name ending in "theme", Remove(Length - 5) drops the last five characters,
                // e.g. "Oceantheme" becomes "Ocean(Theme)".
                var index = paletteName.Length - 1;
                var label = paletteName.Remove(index - 4) + "(Theme)";
                _paletteLabel.text = label;
            }
            else
            {
                _paletteLabel.text = paletteName;
            }

            PaletteName = paletteName;

            var actualColors = new List<NamedColor>();
            // The previous rows go back to the pool before the new ones are taken.
            ClearPalette();

            foreach (var color in colors)
            {
                // Palette rows are always read-only and have an empty content id. The palette name
                // is passed in as the attribute name.
                var item = _itemsPool.Get().Init(color, paletteName, false, Guid.Empty);
                item.transform.SetParent(_colorItemsContainer);
                // SetParent keeps the world transform by default, so the local scale is reset to
                // 1. SetAsLastSibling keeps the rows in the order of the colors.
                item.transform.localScale = new Vector3(1f, 1f, 1f);
                item.transform.SetAsLastSibling();
                item.gameObject.SetActive(true);
                item.CustomColorSelected = attributeValueCustomColor;
                _activeColorItems.Add(item);
                actualColors.Add(color);
            }

            // Switches to the untinted state without a tween, which also unsubscribes from any
            // layer watched before.
            OnTintButtonClicked(_noTintButton, null, false);
            SetTheme(ApplicationSettings.Theme.UiStyle);

            return this;
        }

        public ColorLegendPalette InitLayers(SubLayer[] layers)
        {
            ClearTintButtons();

            foreach (var layer in layers)
            {
                var button = _layerTintButtonPool.Get();
                // The lambda captures this iteration's own button and layer, so each button tints
                // its own layer.
                button.Init(() => OnTintButtonClicked(button.Button, layer), layer.DataType.Sprite(), layer.Name);
                button.transform.SetParent(_layerTintContainer.transform);
                button.transform.localScale = Vector3.one;
                button.gameObject.SetActive(true);
                // Dictionary.Add throws if the same layer appears twice in the array.
                _activeLayerButtons.Add(layer, button);
            }

            _noTintButton.transform.SetAsFirstSibling();
            // The no-tint button comes first, followed by the layer buttons in insertion order.
            // Union also drops any duplicate entries.
            _layerTintContainer.SetChildren(
                new[] { _noTintButton.RectTr() }.Union(_activeLayerButtons.Values.Select(b => b.RectTr())).ToArray() , 
                true);
            _layerTintContainer.SetLayoutDirty();
            // Marks the layout dirty now, and again after the 0.5 delay given to CallTimer.
            InputHandler.Instance.CallTimer(0.5f,_layerTintContainer.SetLayoutDirty);

            // Clearing the listeners first keeps a single handler across repeated InitLayers
            // calls. Unlike the call in InitPalette, these clicks use the default tween.
            _noTintButton.onClick.RemoveAllListeners();
            _noTintButton.onClick.AddListener(() => OnTintButtonClicked(_noTintButton, null));

            if (_currentTintLayer != null)
            {
                // The previously tinted layer stays highlighted if it is still in the new set;
                // otherwise the no-tint button is highlighted.
                _currentTintButton = _activeLayerButtons.TryGetValue(
                    _currentTintLayer, out var button)
                    ? button.Button
                    : _noTintButton;
            }
            else
            {
                _currentTintButton = _noTintButton;
            }

            StyleTintButtons(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        public void SetTheme(IUiStyle style)
        {
            _colorIcon.color = style.IconColor;
            _paletteLabel.StyleText(TextType.Menu);
            _tintLabel.StyleText(TextType.Menu);

            foreach (var item in _activeColorItems)
            {
                item.SetTheme(style);
            }

            StyleTintButtons(style);
        }

        private void StyleTintButtons(IUiStyle style)
        {
            // Passing true includes inactive buttons. All buttons are reset to the regular style
            // before the current one is marked active.
            foreach (var button in _layerTintContainer
                .GetComponentsInChildren<Button>(true))
            {
                button.StyleSelectable(style, DropdownStyle.Regular);
            }

            _currentTintButton.SetSelectableColors(SelectableStyle.Active);
        }

        private void OnTintButtonClicked(Button button, SubLayer layer, bool tweenTints = true)
        {
            _currentTintButton = button;
            SubscribeLayerTints(layer);
            SetTints(tweenTints);
            StyleTintButtons(ApplicationSettings.Theme.UiStyle);
        }

        /// <summary>
        /// This parameterless overload is the handler for the watchables, so the same method group
        /// can be added and later removed.
        /// </summary>
        private void SetTints() => SetTints(true);

        private void SetTints(bool tween)
        {
            // For example, with no tint layer both values are 1 and every row shows its full base
            // color.
            var saturation = _currentTintLayer?.Settings.Saturation ?? 1f;
            var opacity = _currentTintLayer?.Settings.Opacity ?? 1f;

            foreach (var item in _activeColorItems)
            {
                item.SetTint(saturation, opacity, tween);
            }
        }

        private void SubscribeLayerTints(SubLayer layer)
        {
            // Unsubscribing from the old layer before subscribing the new one means only one layer
            // drives the tints. Passing the same layer again ends with a single subscription.
            if (_currentTintLayer != null)
            {
                _currentTintLayer.Settings.WatchableOpacity.OnValueChanged -= SetTints;
                _currentTintLayer.Settings.WatchableSaturation.OnValueChanged -= SetTints;
            }

            if (layer != null)
            {
                layer.Settings.WatchableOpacity.OnValueChanged += SetTints;
                layer.Settings.WatchableSaturation.OnValueChanged += SetTints;
            }

            _currentTintLayer = layer;
        }

        private void ClearPalette()
        {
            _activeColorItems.ReturnToPoolAndClear(_itemsPool);
        }

        private void ClearTintButtons()
        {
            _activeLayerButtons.Values.ReturnToPool(_layerTintButtonPool);
            _activeLayerButtons.Clear();
        }

        public void Clear()
        {
            ClearPalette();
            ClearTintButtons();
            // Detaches from the tint layer so later changes to its settings no longer retint rows
            // that went back to the pool.
            SubscribeLayerTints(null);

            _onDestroying?.Invoke();
        }
    }
}

/*
 * Shows a map object's sprite together with color indicators taken from its layer's colorable
 * attribute. It watches the object's active attribute and the layer's color attribute, recomputing
 * colors on either change after unsubscribing from the previous object and layer. When the data
 * gives no colors, the indicators fall back to two gray stripes and SetTheme may tint them
 * instead.
 */
using System;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
namespace Dorvorio.Pres.MonoBehaviours.UI.Modals.ProductionProfiles
{
    public class MapObjectIconUi : MonoBehaviour
    {
        private MapObject _mapObject;
        private SubLayer _layer;

        [SerializeField] private Image _icon;
        [SerializeField] private Image[] _colorIndicators;
        /// <summary>
        /// True when the icon shows data colors, in which case SetTheme leaves the colors alone.
        /// </summary>
        private bool _hasColors;

        public void InitMapObject(MapObject mapObject)
        {
            SubscribeMapObject(mapObject);
            // UpdateColor runs in both calls; the first sees the new object with the old layer, so
            // only the second result stays.
            SubscribeLayer(mapObject?.Layer);
        }

        public void SetTheme(IUiStyle style)
        {
            if (_hasColors) return;

            _icon.color = style.UiLight;
            foreach (var indicator in _colorIndicators)
                indicator.color = style.IconColor;
        }

        private void SubscribeMapObject(MapObject mapObject)
        {
            if (_mapObject != null) _mapObject.ActiveAttribute.OnValueChanged -= UpdateColor;
            if (mapObject != null) mapObject.ActiveAttribute.OnValueChanged += UpdateColor;
            _mapObject = mapObject;
            _icon.sprite = mapObject?.Sprite;

            UpdateColor();
        }

        private void SubscribeLayer(SubLayer layer)
        {
            if (_layer != null) _layer.Settings.WatchableColorAttribute.OnValueChanged -= UpdateColor;
            if (layer != null) layer.Settings.WatchableColorAttribute.OnValueChanged += UpdateColor;
            _layer = layer;

            UpdateColor();
        }

        private void UpdateColor()
        {
            // The default is two gray stripes, used whenever no data colors apply.
            var typeInfo = new MaterialProperties(new Color[] { Color.gray, Color.gray }, MaterialType.Stripes);
            if (_mapObject == null || !(_layer is MapObjectSubLayer layer))
            {
                SetDefaultColor(typeInfo);
                return;
            }

            if (!layer.ColorableAttribute.AttributeWithPresetColor.HasContent())
            {
                _hasColors = false;
                SetDefaultColor(typeInfo);
                return;
            }

            typeInfo = layer.ColorableAttribute.GetMaterialProperties(_mapObject);
            // Icon materials count as having no colors, so they fall back to the default.
            _hasColors = layer.ColorableAttribute.AttributeWithPresetColor.HasContent() &&
                         typeInfo.Type != MaterialType.Icon;

            if (!_hasColors)
            {
                SetDefaultColor(typeInfo);
                return;
            }

            switch (typeInfo.Type)
            {
                // Solid paints every indicator the same color and gives the icon a contrasting
                // tint of it.
                case MaterialType.Solid:
                    var color = typeInfo.Colors[0];
                    _icon.color = color.GetTintedContrastColor();
                    foreach (var indicator in _colorIndicators)
                        indicator.color = color;
                    break;
                case MaterialType.Stripes:
                    // Needs at least as many stripe colors as there are indicators.
                    for (var i = 0; i < _colorIndicators.Length; i++) 
                        _colorIndicators[i].color = typeInfo.Colors[i];
                    _icon.color = typeInfo.Colors[0].GetTintedContrastColor();
                    break;
                case MaterialType.Icon:
                // Icon cannot reach this point because _hasColors is false for it; None leaves the
                // previous colors as they were.
                case MaterialType.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SetDefaultColor(MaterialProperties prop)
        {
            // prop.Colors must hold one entry per indicator; the gray default has two.
            for (var i = 0; i < _colorIndicators.Length; i++)
                _colorIndicators[i].color = prop.Colors[i];

            _icon.color = prop.Colors[0].GetTintedContrastColor();
        }
    }
}

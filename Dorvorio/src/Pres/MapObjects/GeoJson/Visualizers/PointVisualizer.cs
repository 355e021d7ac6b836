/*
 * Draws a point map object as a circle part with an icon sprite and an outline renderer, sized
 * through a PointScaler. LayerInit moves the point-size, render-type and line-thickness
 * subscriptions to the new layer's settings and applies the size. Material updates from the base
 * class then set the icon texture, the contrast colour and the outline state. The render type
 * decides whether the outline shows, how the icon and outline are tinted, and the point shader's
 * outline flag.
 */
using System;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.Attributes;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects.GeoJson.Models;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.Content.Modifiers;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.Internal.DataManagement;
using JetBrains.Annotations;
using UnityEngine;
using Color = UnityEngine.Color;
using Size = Dorvorio.Core.Util.Size;

namespace Dorvorio.Pres.MapObjects.GeoJson.Visualizers
{
    public class PointVisualizer : MapObjectVisualizer
    {
        private IPointModel _point;
        [SerializeField] private PointObject _pointObjectCircle;
        [SerializeField] private MeshRenderer _pointMeshRenderer;
        [SerializeField] private SpriteRenderer _iconRenderer;
        [SerializeField] private MeshRenderer _outlineRenderer;
        
        /// <summary>
        /// Size range handed to the PointScaler together with each size multiplier.
        /// </summary>
        private readonly FloatRange _sizeRange = new FloatRange(0.001f, 10f);

        private const string _textureKey = "_icon";
        private const string _isOutlineKey = "_IsOutline";

        /// <summary>
        /// Contrast of the first attribute colour; it tints the icon and outline except in Outline
        /// mode, which uses white.
        /// </summary>
        private Color _contrastColor = Color.white;

        /// <summary>
        /// Settings currently subscribed to, kept so LayerInit can unsubscribe them when the layer
        /// changes.
        /// </summary>
        private EditableSubLayerSettings _subscribedLayerSettings;
        [SerializeField] private PointScaler _pointScaler;

        private PolygonRenderType _renderType;

        protected override bool HasMaterialTarget => true;
        /// <summary>
        /// Only the circle is a material part. ContrastParts keeps the base's empty default, so the
        /// base never creates a contrast material here.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<MapObjectVisualizerPart> Parts => new[] { _pointObjectCircle };

        protected override void LayerInit(SubLayer layer)
        {
            if(_subscribedLayerSettings != null)
            {
                _subscribedLayerSettings.WatchablePointSize.OnChanged -= SetPointSize;
                _subscribedLayerSettings.WatchablePolygonRenderType.OnChanged -= SetVisualizerType;
                _subscribedLayerSettings.WatchableLineThickness.OnChanged -= SetLineThickness;
            }

            _subscribedLayerSettings = layer.Settings;
            layer.Settings.WatchablePointSize.OnChanged += SetPointSize;
            layer.Settings.WatchablePolygonRenderType.OnChanged += SetVisualizerType;
            layer.Settings.WatchableLineThickness.OnChanged += SetLineThickness;
            // The render type is only stored here; the outline state is applied by
            // SetVisualizerType on the next material update, which Setup forces.
            _renderType = layer.Settings.PolygonRenderType;
            
            SetPointSize(layer.Settings.PointSize);
            _pointScaler.Refresh();
        }
        
        protected override void InitParts()
        {
            // MapObject must implement IPointModel; the icon is scaled to 0.6 times the model's
            // IconSizeReference.
            _point = MapObject as IPointModel;
            _iconRenderer.transform.localScale = Vector3.one * 0.6f * _point.IconSizeReference;
        }
        
        /// <summary>
        /// Turns width into a shader thickness between 0 and 0.15. It uses (width − Min) / Max as
        /// the lerp factor, which Mathf.Lerp clamps, so a width equal to Min gives 0 and Min + Max
        /// or more gives 0.15.
        /// </summary>
        private void SetLineThickness(float width)
        {
            var normalizedIndex = (width - LineObject.WidthRange.Min) / LineObject.WidthRange.Max;
            var lerpedWidth = Mathf.Lerp(0, 0.15f, normalizedIndex);
            
            // A fresh block replaces any values set earlier on the outline renderer.
            var m = new MaterialPropertyBlock();
            m.SetFloat("_Thickness", lerpedWidth);
            // Fill mode ignores the thickness; Outline mode draws white, and the other modes use
            // the contrast colour.
            m.SetFloat("_UseThickness", _renderType == PolygonRenderType.Fill ? 0 : 1);
            m.SetColor("_Color", _renderType == PolygonRenderType.Outline ? Color.white : _contrastColor);
             _outlineRenderer.SetPropertyBlock(m);
        }

        protected void SetPointSize(Size size)
        {
            // Larger sizes get smaller multipliers: Small 26.5, Medium 16 and Large 10; any other
            // Size throws.
            float GetSizeMultiplier()
            {
                switch (size)
                {
                    case Size.Small: return 26.5f;
                    case Size.Medium:    return 16f;
                    case Size.Large:    return 10f;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(size), size, null);
                }
            }
            
            _pointScaler.Init(GetSizeMultiplier(), _sizeRange);
            _pointScaler.Refresh();
        }

        /// <summary>
        /// Stores the type and hides the outline renderer only for Fill. It then reapplies the
        /// thickness and the icon tint, and sets the point mesh's outline flag.
        /// </summary>
        private void SetVisualizerType(PolygonRenderType type)
        {
            _renderType = type;
            _outlineRenderer.enabled= _renderType != PolygonRenderType.Fill;
            
            SetLineThickness(Layer.Settings.LineThickness);

            _iconRenderer.color = _renderType == PolygonRenderType.Outline ? Color.white : _contrastColor;

            var block = new MaterialPropertyBlock();
            // Reads the existing block first, so other values on the point mesh renderer are kept.
            _pointMeshRenderer.GetPropertyBlock(block);
            block.SetFloat(_isOutlineKey, _renderType == PolygonRenderType.Outline ? 1 : 0);
            _pointMeshRenderer.SetPropertyBlock(block);
        }
        /// <summary>
        /// Skips everything, the base property update included, when no icon renderer is assigned.
        /// </summary>
        protected override void UpdateMaterialProperties(MaterialProperties properties, Material material, Material contrastMaterial = null)
        {
            if (_iconRenderer == null) return;

            if (material != null)
            {
                // The icon texture comes from the model's sprite, and the outline flag follows the
                // layer's current render type.
                material.SetTexture(_textureKey, _point.Sprite.texture);
                var propertyValue = Layer.Settings.PolygonRenderType == PolygonRenderType.Outline ? 1f : 0;
                material.SetFloat(_isOutlineKey, propertyValue);
            }
            
            properties.UpdateMaterial(material, contrastMaterial);

            _iconRenderer.sprite = _point.Sprite;
            var contrastColor = properties.Colors[0].GetTintedContrastColor();
            if (_contrastColor != contrastColor)
            {
                _contrastColor = contrastColor;
                _iconRenderer.color = _contrastColor;
            }
            
            // Reapplies the render type, which sets the icon tint, thickness and outline flag
            // again on every material update.
            SetVisualizerType(Layer.Settings.PolygonRenderType);
        }
        /// <summary>
        /// Parts stay at the visualizer's origin instead of being shifted to the map plane origin.
        /// </summary>
        protected override bool SetRelativePartsPosition => false;

        /// <summary>
        /// These looks only tint the icon, using colours the base class takes from the theme.
        /// </summary>
        public override void SetHighlightedVisualizerActive()
        {
            _iconRenderer.color = _highlightedColor;
        }

        public override void SetFadedVisualizerActive()
        {
            _iconRenderer.color = isFadedColor;
        }

        public override void SetDefaultVisualizerActive()
        {
            _iconRenderer.color = isDefaultColor;
        }

        /// <summary>
        /// Nothing is cleared: the parts are serialized references that are reused across rebuilds.
        /// </summary>
        public override void ClearParts()
        {
        }
    }
}

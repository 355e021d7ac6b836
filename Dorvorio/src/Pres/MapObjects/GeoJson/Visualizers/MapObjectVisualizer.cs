/*
 * Draws one map object and keeps its look in step with that object and its sub-layer. Init binds
 * the visualizer to a MapObject and its layer and subscribes to selection, hover, geometry,
 * attribute, opacity, saturation, gradient, highlight-fade and colour-mapping events. Setup then
 * rebuilds the parts and materials. Subclasses supply the parts, the material target and the
 * highlight, fade and default looks, while this base class picks materials from the layer's
 * colorable attribute and keeps their hover, selection, saturation, gradient and alpha values
 * current. Setup reads MapObject and Layer, which Init assigns first; OnDestroy removes the
 * handlers again.
 */
using System;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.Attributes;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.Content.Modifiers;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Shared.Models.GeoJson;
using Dorvorio.Shared.Models.Internal.DataManagement;
using Dorvorio.Startup;
using JetBrains.Annotations;
using Mapbox.Unity.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using DataType = Dorvorio.Shared.Models.Internal.DataManagement.DataType;
using Color = UnityEngine.Color;

namespace Dorvorio.Pres.MapObjects.GeoJson.Visualizers
{
    public abstract class MapObjectVisualizer : MonoBehaviour
    {
        /// <summary>
        /// When false, Setup stops after building the parts, and RefreshMaterial and
        /// UpdateColorsTints return at once, so no material is created or tinted.
        /// </summary>
        protected abstract bool HasMaterialTarget { get; }
        protected abstract System.Collections.Generic.IEnumerable<MapObjectVisualizerPart> Parts { get; }
        protected abstract void InitParts();
        public abstract void ClearParts();
        /// <summary>
        /// Parts that receive the separate contrast material; when empty, RefreshMaterial leaves
        /// _contrastMaterial null.
        /// </summary>
        protected virtual System.Collections.Generic.IEnumerable<MapObjectVisualizerPart> ContrastParts { get; } = Array.Empty<MapObjectVisualizerPart>();
        /// <summary>
        /// When true, Setup shifts parts by the visualizer's negated XZ position; when false they
        /// sit at the visualizer's own origin.
        /// </summary>
        protected virtual bool SetRelativePartsPosition { get; } = true;
        public MapObject MapObject { get; private set; }
        protected Layers.MapObjectSubLayer Layer { get; private set; }
        private IAttributesWrapper _attributes;
        /// <summary>
        /// Material type applied last; RefreshMaterial replaces the material instances only when
        /// this changes or a rebuild is forced.
        /// </summary>
        private MaterialType _currentMaterialType;
        private Material _material;
        private Material _contrastMaterial;
        /// <summary>
        /// Invoked at the end of OnDestroy; InitBase adds the removal of its theme handler here.
        /// </summary>
        protected Action OnDestroying;
        /// <summary>
        /// One parent shared by every visualizer's bounding-box outline, created on first use of
        /// BoundingBoxParent.
        /// </summary>
        private static Transform _boundingBoxParent;
        private LineRenderer _boundingBoxRenderer;
        /// <summary>
        /// When true, Setup draws each object's world bounding box with a line renderer.
        /// </summary>
        private static bool RenderBoundingBoxes = false;

        /// <summary>
        /// Set by SetTheme and used by subclasses for their highlight, fade and default looks; the
        /// faded colour is white at 0.2 alpha.
        /// </summary>
        [HideInInspector] public Color _highlightedColor;
        [HideInInspector] public Color isFadedColor;
        [HideInInspector] public Color isDefaultColor;
        
        /// <summary>
        /// Makes repeated Init calls do nothing; FullRefresh clears it to force a rebuild.
        /// </summary>
        public bool IsInitialized = false;
        [SerializeField] protected MapObjectLabel _label;

        #region Initialization

        private static Transform BoundingBoxParent
        {
            get { return _boundingBoxParent ?? BoundingBoxParentConstructor(); }
        }
        
        /// <summary>
        /// Creates the shared parent and places it one unit up (Vector3.up).
        /// </summary>
        private static Transform BoundingBoxParentConstructor()
        {
            _boundingBoxParent = new GameObject("BoundingBoxes").transform;
            _boundingBoxParent.position = Vector3.up;
            return _boundingBoxParent;
        }

        /// <summary>
        /// Registers for global theme changes and applies the current theme; it returns this
        /// visualizer so the call can be chained.
        /// </summary>
        public MapObjectVisualizer InitBase()
        {
            OnInitBase();
            
            ApplicationSettings.OnSetTheme += OnSetThemeGlobally;
            // Queued on OnDestroying so the static theme event stops referencing this visualizer
            // once it is destroyed.
            OnDestroying += () => ApplicationSettings.OnSetTheme -= OnSetThemeGlobally;

            SetTheme(ApplicationSettings.Theme.UiStyle);
            return this;
        }

        protected virtual void OnInitBase()
        {
        }
        /// <summary>
        /// Only materials that already exist get the highlight colour, because both stay null until
        /// RefreshMaterial first runs; subclasses then react through OnSetTheme.
        /// </summary>
        private void SetTheme(IUiStyle style)
        {
            foreach (var material in new[] { _material, _contrastMaterial }.Where(m => m != null))
            {
                material.SetColor("_highlightColor", style.UiActivePrimary);
            }

            _highlightedColor = style.UiOrange;
            isDefaultColor = Color.white;
            isFadedColor = Color.white.Alpha(0.2f);

            OnSetTheme(style);
        }

        protected virtual void OnSetTheme(IUiStyle style)
        {
        }

        private void OnSetThemeGlobally(Theme.ITheme theme) => SetTheme(theme.UiStyle);

        /// <summary>
        /// Runs when the geometry changes: clearing IsInitialized lets Init rebuild the same
        /// MapObject, redoing subscriptions, parts, materials, tints and label.
        /// </summary>
        private void FullRefresh()
        {
            IsInitialized = false;
            Init(MapObject);
        }

        /// <summary>
        /// Order matters here: the subscribe helpers assign MapObject and Layer, and Setup,
        /// UpdateColorsTints and SetLabel all read them.
        /// </summary>
        public void Init(MapObject mapObject)
        {
            if (IsInitialized) return;
            name = mapObject.Name;
            // Places the visualizer at the bounding box centre on the XZ plane, then resets its
            // local Y.
            transform.position = mapObject.BoundingBox.BoundsWorld.center.ToVector3xz();
            transform.ResetLocalPositionY();

            SubscribeMapObject();
            SubscribeLayer(mapObject.Layer as MapObjectSubLayer);

            Setup();
            UpdateColorsTints();
            SetLabel(mapObject);
            
            IsInitialized = true;

            return;

            void SubscribeMapObject()
            {
                // Removes the handlers of the currently bound object first, so a rebind through
                // FullRefresh does not attach a second copy of each handler.
                UnsubscribeMapObject();

                if (mapObject != null)
                {
                    mapObject.IsSelected.OnChanged += SetSelected;
                    mapObject.IsHovered.OnChanged += SetHovered;
                    mapObject.OnGeometryUpdated += FullRefresh;
                    mapObject.WatchableHighlightFadeState.OnValueChanged += RefreshHighlightFade;
                    mapObject.ActiveAttribute.OnValueChanged += ForceUpdateMaterial;
                    mapObject.Layer.Settings.WatchableOpacity.OnValueChanged += UpdateColorsTints;
                    mapObject.AttributeValUpdate += UpdateMaterial;
                    ApplicationSettings.UserPreferences._wHighlightFadeMapObjects.OnValueChanged += RefreshHighlightFade;
                    Singleton<ColorManager>.Instance.OnMappingLayerUpdated += ColorDataModalUpdated;

                    // Applies the present selection right away instead of waiting for a change
                    // event.
                    SetSelected(mapObject?.IsSelected ?? false);
                }

                // The hook runs before MapObject is reassigned, so an override sees the previous
                // object in the property and the new one in the argument.
                MapObjectInit(mapObject);

                MapObject = mapObject;
            }

            void SubscribeLayer(MapObjectSubLayer layer)
            {
                // As with the map object, old layer handlers are removed first, and LayerInit
                // likewise runs while Layer still holds the previous layer.
                UnsubscribeLayer();
                
                layer.Settings.WatchableColorAttribute.OnValueChanged += ForceUpdateMaterial;
                layer.Settings.WatchableOpacity.OnValueChanged += UpdateColorsTints;
                layer.Settings.WatchableSaturation.OnValueChanged += UpdateColorsTints;
                layer.Settings.WatchableUseGradient.OnValueChanged += UpdateColorsTints;

                LayerInit(layer);
                Layer = layer;
            }
        }

        private void ColorDataModalUpdated(string obj)
        {
            // Rebuilds only when the updated colour mapping belongs to the attribute this layer is
            // currently colouring by; a layer never loaded (the custom polygons') colours by none.
            if (Layer.ColorableAttribute != null && string.Equals(Singleton<ColorManager>.Instance.ColorAttributeName(Layer.ColorableAttribute.ActiveAttribute.Value), obj))
            {
                ForceUpdateMaterial();
            }
        }

        protected virtual void MapObjectInit(MapObject mapObject)
        {
        }

        protected virtual void LayerInit(SubLayer layer)
        {
        }

        #endregion

        #region Shaders

        /// <summary>
        /// Builds the parts from scratch. With a material target it then positions them, optionally
        /// draws the bounding box and forces new materials. The highlight-fade look is applied
        /// last, so it is not overwritten by the material refresh.
        /// </summary>
        protected void Setup()
        {
            ClearParts();
            InitParts();

            if (!HasMaterialTarget) return;

            // Position Parts for Editing
            if (Parts != null)
            {
                foreach (var vp in Parts.Union(ContrastParts))
                {
                    // Example: for an unrotated, unscaled visualizer at world (5, y, 3), each part
                    // gets local (-5, 0, -3), which puts its origin at (0, y, 0).
                    vp.transform.localPosition = SetRelativePartsPosition
                        ? -transform.position.SetY(0) // This allows holes to be correctly drawn in the local map plane
                        : Vector3.zero;
                }
            }

            if (RenderBoundingBoxes)
            {
                SetupBoundingBoxRenderer();
            }

            ForceUpdateMaterial();
            RefreshHighlightFade();
        }

        /// <summary>
        /// A forced update replaces the material instances even when the material type is
        /// unchanged; it is wired to changes of the active attribute, the layer's colour attribute
        /// and its colour mapping.
        /// </summary>
        protected void ForceUpdateMaterial()
        {
            UpdateMaterial(true);
        }

        /// <summary>
        /// Unforced variant, wired to attribute value updates: material instances are replaced only
        /// if the material type changes.
        /// </summary>
        private void UpdateMaterial()
        {
            UpdateMaterial(false);
        }
        private void UpdateMaterial(bool force)
        {
            var layer = Layer;

            // An object with no colorable attributes on a layer whose data type is not Data is
            // drawn solid gray; otherwise the layer's colorable attribute supplies the material
            // properties.
            if (MapObject.ColorableAttributeDict.Count == 0 && Layer.DataType != DataType.Data)
            {
                RefreshMaterial(new MaterialProperties(new[] { Color.gray, Color.gray }, MaterialType.Solid), force);
            }
            else
            {
                var materialPropertiesNullable = layer?.ColorableAttribute.GetMaterialProperties(MapObject);
                RefreshMaterial(materialPropertiesNullable, force);
            }
        }

        private void RefreshMaterial(MaterialProperties properties, bool force)
        {
            if (!HasMaterialTarget) return;
            
            // Point layers always use the Icon material type, keeping the colours of the chosen
            // properties.
            if (Layer.DataType.GeoType() == GeoType.Point)
            {
                properties = new MaterialProperties(properties.Colors, MaterialType.Icon);
            }

            // Example: two unforced updates that both yield Solid replace the materials only the
            // first time; the second only rewrites properties and tints.
            bool changedMaterial = force || _currentMaterialType != properties.Type;
            _currentMaterialType = properties.Type;

            if (changedMaterial)
            {
                _material = properties.GetMaterial();
                // On point layers the contrast material is an unlit circle; otherwise it is an
                // unlit highlightable material tinted with the contrast of the first colour.
                // Without contrast parts it stays null.
                if (Layer.DataType.GeoType() == GeoType.Point)
                    _contrastMaterial = ContrastParts.HasAny()
                        ? MaterialFactory.UnlitCircle()
                        : null;
                else
                    _contrastMaterial = ContrastParts.HasAny()
                        ? MaterialFactory.UnlitHighlightable(properties.Colors.FirstOrDefault().GetTintedContrastColor())
                        : null;

                AssignMaterial(_material, _contrastMaterial);
                // New material instances lose the theme colour and the hover and selection values,
                // so the theme and selection are set again here, just as AssignMaterial refreshes hover.
                SetTheme(ApplicationSettings.Theme.UiStyle);
                SetSelected(MapObject.IsSelected);
            }

            if (_material == null)
            {
                print("material is null");
            }
            
            // Update Properties
            UpdateMaterialProperties(properties, _material, _contrastMaterial);
            // Layer saturation, gradient and opacity are rewritten after the properties on every
            // refresh, not only when the materials change.
            UpdateColorsTints();
        }

        /// <summary>
        /// Every part gets the main material, and contrast parts get theirs only when one exists.
        /// The hover value is then set again on the new instances.
        /// </summary>
        protected void AssignMaterial(Material material, Material contrastMaterial = null)
        {
            foreach (var part in Parts)
            {
                part.AssignMaterial(material);
            }

            if (contrastMaterial != null)
            {
                foreach (var contrastPart in ContrastParts)
                {
                    contrastPart.AssignMaterial(contrastMaterial);
                }
            }

            RefreshHovered();
        }

        /// <summary>
        /// Subclasses can override this; by default the properties write their own values into both
        /// materials.
        /// </summary>
        protected virtual void UpdateMaterialProperties(MaterialProperties properties, Material material, Material contrastMaterial)
        {
            properties.UpdateMaterial(material, contrastMaterial);
        }

        /// <summary>
        /// Setup some basic rendering properties that change dynamically
        /// </summary>
        private void UpdateColorsTints()
        {
            // Returns early before any object is bound, because the layer settings below are read
            // through Layer.
            if (MapObject is null || !HasMaterialTarget)
                return;

            var layerSettings = Layer.Settings;
            var saturation = layerSettings.Saturation;
            var useGradient = layerSettings.UseGradient;
            var opacity = layerSettings.Opacity;

            void SetMaterial(Material mat)
            {
                if (mat == null) return;
                mat.SetFloat(_saturationKey, saturation);
                mat.SetFloat(_useGradientKey, useGradient ? 1 : 0);
                // The layer opacity is remapped from FloatRange.One onto 0.1–1 before it is
                // written as the material alpha.
                mat.SetFloat(_alphaKey, MathHelper.RemapValue(FloatRange.One, new FloatRange(0.1f, 1f), opacity));
            }

            SetMaterial(_material);
            SetMaterial(_contrastMaterial);
        }

        /// <summary>
        /// Writes the alpha through the parts rather than the shared materials that
        /// UpdateColorsTints sets, passing resetMaterial on. Contrast parts are touched only when a
        /// contrast material exists.
        /// </summary>
        private void SetShowHideHighlightState(float alpha, bool resetMaterial)
        {
            foreach (var part in Parts)
            {
                part.UpdateMaterialPropertyBlock(resetMaterial, _alphaKey, alpha);
            }

            if (_contrastMaterial != null)
            {
                foreach (var part in ContrastParts)
                {
                    part.UpdateMaterialPropertyBlock(resetMaterial, _alphaKey, alpha);
                }
            }
        }
        #endregion
        
        #region Material Swaps

        public const string _hoveredKey = "_isHovered";
        private const string _selectedKey = "_isSelected";
        private const string _saturationKey = "_saturation";
        private const string _alphaKey = "_alpha";
        private const string _useGradientKey = "_useGradient";

        /// <summary>
        /// Each material keeps its own running hover tween so that a new hover change can stop that
        /// material's previous animation.
        /// </summary>
        private DG.Tweening.Tween _hoverTween;
        private DG.Tweening.Tween _contrastHoverTween;

        private void RefreshHovered()
        {
            SetHovered(MapObject.IsHovered);
        }
        /// <summary>
        /// Animates _isHovered on each existing material towards 1 or 0, taking 0.1 s when hover
        /// starts and 0.4 s when it ends. The getter reads the current value, so a reversal
        /// mid-animation continues from where the value stands.
        /// </summary>
        protected void SetHovered(bool isHovered)
        {
            void SetMaterial(Material mat, ref DG.Tweening.Tween tween)
            {
                if (mat == null) return;

                var targetValue = (isHovered ? 1f : 0f);

                // Each material has its own tween, so only that material's previous tween is killed.
                tween?.Kill();
                tween = DOTween.To(() => mat.GetFloat(_hoveredKey), value => mat.SetFloat(_hoveredKey, value), targetValue, isHovered ? 0.1f : 0.4f)
                    .OnComplete(() => mat.SetFloat(_hoveredKey, targetValue));
            }

            SetMaterial(_material, ref _hoverTween);
            SetMaterial(_contrastMaterial, ref _contrastHoverTween);
        }

        /// <summary>
        /// Selection is written at once as 1 or 0 with no tween, and null materials are skipped.
        /// </summary>
        protected virtual void SetSelected(bool isSelected)
        {
            void SetMaterial(Material mat)
            {
                mat?.SetFloat(_selectedKey, isSelected ? 1 : 0);
            }

            SetMaterial(_material);
            SetMaterial(_contrastMaterial);
        }

        #endregion

        #region Labels

        /// <summary>
        /// Does nothing when no label is assigned; otherwise the label is placed at the
        /// visualizer's current position for the map view.
        /// </summary>
        private void SetLabel(MapObject mapObject)
        {
            if (_label != null)
            {
                _label.SetLabel(mapObject, transform.position, ViewType.Map);
            }
        }

        #endregion

        #region Fade UI

        public abstract void SetHighlightedVisualizerActive();
        public abstract void SetFadedVisualizerActive();
        public abstract void SetDefaultVisualizerActive();

        /// <summary>
        /// With the highlight-fade preference on, the object's state picks the look: Highlight uses
        /// alpha 1, Fade uses 0.2, and None uses alpha 1 with the reset flag set. With the
        /// preference off, every object gets the default look and the reset.
        /// MapObject.RefreshVisualization runs in both branches.
        /// </summary>
        public void RefreshHighlightFade()
        {
            if (ApplicationSettings.UserPreferences.HighlightFadeMapObjects)
            {
                switch (MapObject.WatchableHighlightFadeState.Value)
                {
                    case MapObject.HighlightFadeState.Highlight:
                        SetHighlightedVisualizerActive();
                        SetShowHideHighlightState(1f, false);
                        break;
                    case MapObject.HighlightFadeState.Fade:
                        SetFadedVisualizerActive();
                        SetShowHideHighlightState(0.2f, false);
                        break;
                    case MapObject.HighlightFadeState.None:
                    default:
                        SetDefaultVisualizerActive();
                        SetShowHideHighlightState(1f, true);
                        break;
                }
                MapObject.RefreshVisualization();
                return;
            }
            MapObject.RefreshVisualization();
            SetShowHideHighlightState(1f, true);
            SetDefaultVisualizerActive();
        }

        #endregion

        /// <summary>
        /// Takes a line renderer from VisualizerFactory under the shared parent and makes it white,
        /// either by tinting its material or by creating an unlit one. It then loops the line
        /// through the world bounding box corners min, (min.x, max.y), max and (max.x, min.y).
        /// </summary>
        private void SetupBoundingBoxRenderer()
        {
            _boundingBoxRenderer = VisualizerFactory.GetLineRenderer(BoundingBoxParent);
            if (_boundingBoxRenderer.material == null)
            {
                _boundingBoxRenderer.material = MaterialFactory.UnlitColor(Color.white);
            }
            else
            {
                _boundingBoxRenderer.SetColor(Color.white);
            }

            _boundingBoxRenderer.loop = true;
            _boundingBoxRenderer.EnsureComponent<LineRendererScaler>().enabled = true;
            var bb_min = MapObject.BoundingBox.BoundsWorld.min;
            var bb_max = MapObject.BoundingBox.BoundsWorld.max;

            _boundingBoxRenderer.SetPoints(new []{ bb_min,  new Vector2(bb_min.x, bb_max.y), bb_max, new Vector2(bb_max.x, bb_min.y)});
        }

        /// <summary>
        /// Acts only while the layer is enabled. The label hierarchy goes to Unity layer 17 when
        /// label settings are enabled and the object can get a visualizer, and to layer 16
        /// otherwise.
        /// </summary>
        public void RefreshLabel()
        {
            if (Layer.IsEnabled)
            {
                if (Layer.Settings.LabelSettings.IsEnabled && MapObject.CanGetVisualizer)
                {
                    if (gameObject.layer != 17)
                    {
                        SetLayerRecursively(_label.gameObject, 17);
                    } 
                }
                else
                {
                    if (gameObject.layer != 16)
                    {
                        SetLayerRecursively(_label.gameObject, 16);
                    }
                }
            }

            return;
            // Recurses through all descendants so every child of the label ends up on the same
            // layer.
            void SetLayerRecursively(GameObject gameObject, int layer) {
                 
                gameObject.layer = layer;

                foreach (Transform transform in gameObject.transform) {
                    SetLayerRecursively(transform.gameObject, layer);
                }
            }
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            // Hands the bounding-box renderer back to VisualizerFactory on disable, and clears the
            // reference so it cannot be handed back twice.
            if (!_boundingBoxRenderer) return;
            VisualizerFactory.ReturnLineRenderer(_boundingBoxRenderer);
            _boundingBoxRenderer = null;
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            // Removes the opacity handler that SubscribeMapObject attached to the object's layer
            // settings; UnsubscribeLayer removes the one attached through Layer.
            if (MapObject != null)
            {
                MapObject.Layer.Settings.WatchableOpacity.OnValueChanged -= UpdateColorsTints;
            }

            UnsubscribeMapObject();
            UnsubscribeLayer();
            // Runs last, and removes the theme handler that InitBase queued.
            OnDestroying?.Invoke();
        }

        /// <summary>
        /// Mirrors SubscribeMapObject except for the opacity handler, which OnDestroy removes
        /// separately; it does nothing before the first bind.
        /// </summary>
        private void UnsubscribeMapObject()
        {
            if (MapObject == null) return;

            MapObject.IsSelected.OnChanged -= SetSelected;
            MapObject.IsHovered.OnChanged -= SetHovered;
            MapObject.OnGeometryUpdated -= FullRefresh;
            MapObject.WatchableHighlightFadeState.OnValueChanged -= RefreshHighlightFade;
            MapObject.ActiveAttribute.OnValueChanged -= ForceUpdateMaterial;
            MapObject.AttributeValUpdate -= UpdateMaterial;
            ApplicationSettings.UserPreferences._wHighlightFadeMapObjects.OnValueChanged -= RefreshHighlightFade;
            Singleton<ColorManager>.Instance.OnMappingLayerUpdated -= ColorDataModalUpdated;
        }

        /// <summary>
        /// Mirrors SubscribeLayer, and does nothing before a layer is bound.
        /// </summary>
        private void UnsubscribeLayer()
        {
            if (Layer == null) return;

            Layer.Settings.WatchableOpacity.OnValueChanged -= UpdateColorsTints;
            Layer.Settings.WatchableSaturation.OnValueChanged -= UpdateColorsTints;
            Layer.Settings.WatchableUseGradient.OnValueChanged -= UpdateColorsTints;
            Layer.Settings.WatchableColorAttribute.OnValueChanged -= ForceUpdateMaterial;
        }
    }
}

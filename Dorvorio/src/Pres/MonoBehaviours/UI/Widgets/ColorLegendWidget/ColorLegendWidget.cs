/*
 * Builds a color legend from what is on screen. It looks at each visible, zoom-visible
 * MapObjectSubLayer with an active color attribute and collects the values carried by map objects
 * inside the full screen. It then takes one pooled ColorLegendPrefab per attribute that has
 * values. Layers with tint enabled also get a separate tinted item that follows their saturation
 * and opacity. Refreshes come from opening the widget, layer attribute or visibility changes, main
 * layers being added or removed, and a delayed timer after the camera stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.Input;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Widgets.ColorLegendWidget
{
    public class ColorLegendWidget : UiWidget
    {
        [SerializeField] private Image _backgroundColor;
        [SerializeField] private RectTransform _verticalLayout;
        [SerializeField] private RectTransform _horizontalLayout;
        /// <summary>
        /// Parent for newly created items; the pool factories read it at creation time, and
        /// RefreshLayout switches it.
        /// </summary>
        private RectTransform _currentLayout;
        [FormerlySerializedAs("_defaultLegendTextVertical")] [SerializeField] private TMP_Text _defaultLegendText;
        [Header("Prefabs")]
        [SerializeField] private ColorLegendPrefab _prefab;
        /// <summary>
        /// Kept up to date by the pool callbacks: Get adds an item and Return removes it. For that
        /// reason both lists are copied before being iterated with Return.
        /// </summary>
        private readonly List<ColorLegendPrefab> _activeLegendItems = new();
        private readonly List<ColorLegendPrefab> _activeTintLegendItems = new();
        /// <summary>
        /// For each tint item, the action that detaches its saturation and opacity handlers; the
        /// entry is removed when the item is returned.
        /// </summary>
        private readonly Dictionary<ColorLegendPrefab, Action> _tintUnsubscribers = new();
        private ColorLegendPrefab _colorLegendPrefab;
        /// <summary>
        /// Maps an attribute key to its display name and is loaded once in InitWidget; keys without
        /// an entry are shown under their own name.
        /// </summary>
        private Dictionary<string, string> _colorAttributeNames = new();
        /// <summary>
        /// Maps a layer name to that layer's active attribute key; rebuilt by
        /// GetAllActiveAttributes.
        /// </summary>
        private Dictionary<string, string> _layerActiveAttribute = new();
        private Pool<ColorLegendPrefab> _colorLegendPrefabPool;
        private Pool<ColorLegendPrefab> _colorLegendTintPrefabPool;
        /// <summary>
        /// Maps a display attribute name to the distinct values seen on visible objects; an
        /// attribute can keep an empty set, which draws no item.
        /// </summary>
        private Dictionary<string, HashSet<string>> _visibleAttributeValue = new();
        protected override RectTransform ClosingTarget => MainCanvas.MainTaskbar.MenuBar.GetMenuButton("Widgets");

        protected override UiWidget InitWidget()
        {
            // MatchAlignmentBg is switched to a filled image.
            MatchAlignmentBg.type = Image.Type.Filled;

            // Main legend pool: new items are instantiated under the current layout, Get shows and
            // records an item, and Return clears, hides and forgets it.
            _colorLegendPrefabPool = new Pool<ColorLegendPrefab>(
                () => Instantiate(_prefab, _currentLayout),
                g =>
                {
                    g.gameObject.SetActive(true);
                    _activeLegendItems.Add(g);
                },
                r =>
                {
                    r.Clear();
                    r.gameObject.SetActive(false);
                    _activeLegendItems.Remove(r);
                });

            // Same scheme for tint items, kept in their own list so they can be rebuilt without
            // touching the main items.
            _colorLegendTintPrefabPool = new Pool<ColorLegendPrefab>(
                () => Instantiate(_prefab, _currentLayout),
                g =>
                {
                    g.gameObject.SetActive(true);
                    _activeTintLegendItems.Add(g);
                },
                r =>
                {
                    r.Clear();
                    r.gameObject.SetActive(false);
                    _activeTintLegendItems.Remove(r);
                });


            _colorAttributeNames = GetColorAttributeNames();

            // Opening builds the legend and closing clears it, through RefreshWidget's bool.
            OnOpenUpdated += RefreshWidget;
            SetThemeInherited(ApplicationSettings.Theme.UiStyle);

            // Layers that exist now are subscribed here; later ones are subscribed as their main
            // layer arrives through OnAdded.
            foreach (SubLayer subLayer in Singleton<LayerManager>.Instance.SubLayers)
            {
                SubscribeToLayer(subLayer);
            }

            Singleton<LayerManager>.Instance.OrderedMainLayers.OnAdded += SubscribeToMainLayer;
            // Removing a main layer rebuilds the whole legend.
            Singleton<LayerManager>.Instance.OrderedMainLayers.OnRemoved = _ => RefreshWidget(true);

            //refresh legend when camera moves
            CameraManager.Instance.CameraIsMoving.OnChanged += RefreshWidgetDirty;

            _currentLayout = _verticalLayout;

            // Sticking or unsticking can change the alignment, so the layout is checked again; the
            // call below applies the starting alignment.
            OnStick += _ => DirtyLayout();
            OnUnstick += DirtyLayout;
            DirtyLayout();
            // Closing returns every item to its pool.
            OnClose += Clear;
            RefreshWidget(true);

            return this;
        }

        protected override void SetThemeInherited(IUiStyle style)
        {
            _backgroundColor.color = style.WidgetBackgroundColor;
            if (_colorLegendPrefab != null)
            {
                _colorLegendPrefab.SetTheme(style);
            }
            _defaultLegendText.StyleText(TextType.Regular);
            // Placeholder text uses the regular style at half alpha.
            _defaultLegendText.SetAlpha(0.5f);
        }

        private void SubscribeToMainLayer(MainLayer mainLayer)
        {
            foreach (SubLayer subLayer in mainLayer.ChildLayers)
                SubscribeToLayer(subLayer);
        }

        private void SubscribeToLayer(SubLayer subLayer)
        {
            // Only map-object sublayers carry color attributes and tint settings.
            if (subLayer is not MapObjectSubLayer layer)
                return;

            layer.Settings.WatchableColorAttribute.OnValueChanged += RefreshWidgetByLayer;
            layer.Settings.WatchableTintEnabled.OnChanged += _ => RefreshTintLegend();
            layer.IsVisible.OnValueChanged += RefreshWidgetByLayer;

            // A layer that already has tint on gets its tint item without waiting for a change.
            if (layer.Settings.WatchableTintEnabled.Value)
                RefreshTintLegend();
        }

        private void RefreshTintLegend()
        {
            // Every tint item is returned first. The first call empties the whole tint list, so
            // later iterations stop at its count check.
            foreach (SubLayer subLayer in Singleton<LayerManager>.Instance.SubLayers)
            {
                if (subLayer is MapObjectSubLayer msl)
                    ReturnTintPrefabToPool(msl);
            }

            // Then one tint item is built for each tint-enabled layer.
            foreach (SubLayer subLayer in Singleton<LayerManager>.Instance.SubLayers)
            {
                if (subLayer is MapObjectSubLayer msl && subLayer.Settings.WatchableTintEnabled.Value)
                    SetTintLegend(msl);
            }
        }

        private void SetTintLegend(MapObjectSubLayer subLayer)
        {
            // Layers without a colorable attribute, or with no active attribute, get no tint item.
            string layerName = subLayer.ColorableAttribute?.ActiveAttribute.Value;
            if (layerName == null)
                return;
            if (!_colorAttributeNames.TryGetValue(layerName, out string attributeName))
                attributeName = layerName;
            // Gives a header such as "Wells (Status)" when layer Wells has an attribute key mapped
            // to the display name Status.
            string extrusionHeader = subLayer.Name + " (" + attributeName + ")";

            // Recomputes the visible values so the tint item lists the same values the main legend
            // would.
            GetAllActiveAttributes();
            if (_visibleAttributeValue.TryGetValue(attributeName, out HashSet<string> _))
            {
                // An attribute whose set stayed empty has no visible values and gets no item.
                if (_visibleAttributeValue[attributeName].Count > 0)
                {
                    ColorLegendPrefab colorLegendPrefabWithTint = SetColorLegendTintPrefab(subLayer,
                                                                                           attributeName,
                                                                                           _visibleAttributeValue[
                                                                                               attributeName]
                                                                                              .ToList(),
                                                                                           extrusionHeader);
                    // Forces the widget layout to update at once after the item is added, before
                    // the tint is applied.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
                    SetTint(colorLegendPrefabWithTint, subLayer);
                }
            }
        }

        /// <summary>
        /// Applies the layer's saturation and opacity to every entry, but only when the item
        /// belongs to that layer.
        /// </summary>
        private static void SetTint(ColorLegendPrefab colorLegendPrefabWithTint, SubLayer layer)
        {
            foreach (LabeledColorLegend labeledColorLegend in colorLegendPrefabWithTint._labeledColorLegends)
            {
                if (colorLegendPrefabWithTint.SubLayer == layer)
                {
                    labeledColorLegend.SetTint(layer.Settings.Saturation, layer.Settings.Opacity);
                }
            }
        }

        private void RefreshWidgetByLayer()
        {
            // Layer changes are ignored while the widget is closed; opening refreshes it anyway
            // through OnOpenUpdated.
            if (!IsOpen)
                return;
            RefreshWidget(true);
        }

        private void RefreshWidgetDirty(bool isMoving)
        {
            // Nothing happens while the camera moves; once it stops, a refresh is scheduled two
            // seconds later under a fixed timer id.
            if (isMoving)
                return;
            InputHandler.Instance.CallTimerId("ColorLegend_refresh", 2f, RefreshWidgetByLayer);
        }

        private void RefreshWidget(bool isOpen)
        {
            if (isOpen)
            {
                //reset active items list
                List<ColorLegendPrefab> cache = new(_activeLegendItems);
                // Iterates a copy because Return removes items from _activeLegendItems.
                foreach (ColorLegendPrefab c in cache)
                {
                    _colorLegendPrefabPool.Return(c);
                }

                GetAllActiveAttributes();
                foreach (KeyValuePair<string, HashSet<string>> kvp in _visibleAttributeValue)
                {
                    // Refresh legend items
                    if (kvp.Value.Count > 0)
                    {
                        // The break means one item is built per attribute with values, using the
                        // first map-object sublayer in the manager's list.
                        foreach (SubLayer layer in Singleton<LayerManager>.Instance.SubLayers)
                        {
                            if (layer is MapObjectSubLayer subLayer)
                            {
                                SetColorLegendPrefab(kvp.Key, kvp.Value.ToList(), subLayer);
                                break;
                            }
                        }
                    }
                }

                // Tint items are rebuilt after the main items, so both come from the same refresh.
                RefreshTintLegend();

                //sorting items
                List<ColorLegendPrefab> prefabs =
                    _currentLayout.GetComponentsInChildren<ColorLegendPrefab>()
                                  .OrderBy(x => x.ColorSectionName).ToList();
                // GetComponentsInChildren skips inactive objects, so only shown items, main and
                // tint alike, are reordered by ColorSectionName into sibling indices 0, 1, 2 and
                // so on.
                for (int i = 0; i < prefabs.Count; i++)
                    prefabs[i].transform.SetSiblingIndex(i);

                LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
            }
            else
            {
                // A closed widget keeps no items outside the pool.
                Clear();
            }
        }

        private void GetAllActiveAttributes()
        {
            // Both maps are rebuilt from scratch on each call.
            _layerActiveAttribute.Clear();
            _visibleAttributeValue.Clear();
            foreach (SubLayer subLayer in Singleton<LayerManager>.Instance.SubLayers)
            {
                // Hidden layers, and layers hidden at the current zoom, contribute nothing.
                if (subLayer.IsVisible && subLayer.IsVisibleByZoom)
                {
                    //NDSMs ColorableAttribute is null
                    if (subLayer is MapObjectSubLayer msl)
                    {
                        if (msl.ColorableAttribute?.ActiveAttribute.Value != null)
                        {
                            // TryAdd keeps the first entry when two layers share a name.
                            _layerActiveAttribute.TryAdd(msl.Name,
                                                         msl.ColorableAttribute.ActiveAttribute
                                                            .Value); //layername - attribute
                            string attributeName =
                                _colorAttributeNames.TryGetValue(msl.ColorableAttribute.ActiveAttribute.Value,
                                                                 out string name)
                                    ? name
                                    : msl.ColorableAttribute.ActiveAttribute.Value;
                            // Layers that map to the same display attribute share one value set.
                            _visibleAttributeValue.TryAdd(attributeName, new HashSet<string>());
                        }
                    }
                }
            }

            // With no eligible layer the screen query is skipped, and the placeholder text keeps
            // its last state.
            if (_visibleAttributeValue.Count > 0)
            {
                GetVisibleAttributeValue(_visibleAttributeValue);
            }

        }

        private void GetVisibleAttributeValue(Dictionary<string, HashSet<string>> visibleAttributeValue)
        {
            // A rectangle spanning the whole screen in pixels, from (0,0) to (Screen.width,
            // Screen.height).
            Rect fullscreenViewPort = RectExtensions.CreateFrom(new[]
                                                                {
                                                                    new Vector2(0, 0),
                                                                    new Vector2(Screen.width, Screen.height)
                                                                });
            IEnumerable<MapObject> selectables =
                SelectionManager.Instance.SelectablesInArea(fullscreenViewPort);
            // Built once, so Any and the loop below don't each enumerate the query.
            MapObject[] visibleMapObjects = selectables as MapObject[] ?? selectables.ToArray();

            // With no objects on screen the placeholder is shown and all sets stay empty.
            if (!visibleMapObjects.Any())
            {
                _defaultLegendText.gameObject.SetActive(true);
                return;
            }

            _defaultLegendText.gameObject.SetActive(false);
            foreach (MapObject visibleMapObject in visibleMapObjects)
            {
                // Only objects that can get a visualizer and whose layer was recorded above are
                // counted. The value is looked up by the raw attribute key and stored under the
                // display name.
                if (visibleMapObject.CanGetVisualizer &&
                    _layerActiveAttribute.TryGetValue(visibleMapObject.Layer.Name, out string attributeName))
                {
                    if (!_colorAttributeNames.TryGetValue(attributeName, out var colorAttributeName))
                    {
                        colorAttributeName = attributeName;
                    }

                    if (visibleMapObject.ColorableAttributeDict.TryGetValue(attributeName, out object value))
                    {
                        // 2020-11-18 On overlapping geometries, the contained attributes list can be empty.
                        if (value is List<string> listValue)
                        {
                            // For Licensees, a list resolves to the layer's first color-attribute
                            // parameter if the list contains it, ignoring case, and to "Default"
                            // otherwise. For example, the list ["A","b"] with parameter "B" gives
                            // "B".
                            if (attributeName == "Licensees")
                            {
                                string attributeToCheck =
                                    visibleMapObject.Layer.Settings.ActiveColorAttribute.Params.First();
                                value = listValue
                                       .Contains(attributeToCheck, StringComparer.OrdinalIgnoreCase)
                                            ? attributeToCheck
                                            : "Default";
                            }
                            else
                            {
                                // Other lists show only their first entry; an empty list yields
                                // null and is skipped below.
                                value = listValue.FirstOrDefault();
                            }
                        }

                        if (value != null)
                        {
                            // HashSet.Add also ignores duplicates, so each distinct string appears
                            // once per attribute.
                            visibleAttributeValue[colorAttributeName]
                                .TryGetValue(value.ToString(), out string stringValue);
                            if (stringValue is null || string.Equals(stringValue, value.ToString(),
                                                                     StringComparison.Ordinal) is false)
                                visibleAttributeValue[colorAttributeName].Add(value.ToString());
                        }
                    }
                }
            }
        }

        private void SetColorLegendPrefab(string attributeName, List<string> legendValues,
                                          MapObjectSubLayer subLayer)
        {
            // Pool Get has already activated and registered the item.
            ColorLegendPrefab prefab = _colorLegendPrefabPool.Get();
            prefab.Init(attributeName, legendValues, subLayer);
        }

        private ColorLegendPrefab SetColorLegendTintPrefab(MapObjectSubLayer subLayer, string attributeName,
                                                           List<string> legendValues, string tintHeaderName = null)
        {
            ColorLegendPrefab tintPrefab = _colorLegendTintPrefabPool.Get();
            tintPrefab.Init(attributeName, legendValues, subLayer, tintHeaderName);
            // Handlers are kept per item so returning the item to the pool removes them.
            void OnTintSettingChanged<T>(T _) => SetTint(tintPrefab, subLayer);
            // The later -= removal works because both conversions refer to the same local function
            // over the same captured variables.
            subLayer.Settings.WatchableSaturation.OnChanged += OnTintSettingChanged;
            subLayer.Settings.WatchableOpacity.OnChanged += OnTintSettingChanged;
            // Assigning through the indexer replaces any earlier unsubscriber kept for this pooled
            // item.
            _tintUnsubscribers[tintPrefab] = () =>
            {
                subLayer.Settings.WatchableSaturation.OnChanged -= OnTintSettingChanged;
                subLayer.Settings.WatchableOpacity.OnChanged -= OnTintSettingChanged;
            };
            return tintPrefab;
        }

        private void ReturnTintPrefabToPool(MapObjectSubLayer subLayer)
        {
            // The layer argument is not used: every active tint item is returned, through a copy,
            // because returning an item edits the list.
            if (_activeTintLegendItems.Count == 0)
                return;
            List<ColorLegendPrefab> cache = new(_activeTintLegendItems);

            foreach (ColorLegendPrefab colorLegendTintPrefab in cache)
            {
                ReturnTintItem(colorLegendTintPrefab);
            }
        }

        private void ReturnTintItem(ColorLegendPrefab item)
        {
            // Handlers are detached before the item goes back, so a reused item doesn't react to
            // an earlier layer's changes.
            if (_tintUnsubscribers.TryGetValue(item, out Action unsubscribe))
            {
                unsubscribe();
                _tintUnsubscribers.Remove(item);
            }
            _colorLegendTintPrefabPool.Return(item);
        }
        
        
        private void DirtyLayout()
        {
            // Deferred under a fixed id, so RefreshLayout runs on a later frame and not during the
            // stick event.
            InputHandler.Instance.CallNextFrameId(nameof(ColorLegendWidget) + "_DirtyLayout", RefreshLayout);
        }

        private void RefreshLayout()
        {
            // Hides the old container and moves every legend item under the widget, inactive
            // pooled ones included, plus the placeholder into the new one. It then shows the new
            // container and makes it the parent for future items.
            void Reparent(RectTransform fromParent, RectTransform toParent)
            {
                fromParent.gameObject.SetActive(false);
                foreach (ColorLegendPrefab child in RectTr.GetComponentsInChildren<ColorLegendPrefab>(true))
                {
                    child.transform.SetParent(toParent);
                }

                _defaultLegendText.transform.SetParent(toParent);

                toParent.gameObject.SetActive(true);
                _currentLayout = toParent;
            }

            switch (StickAlignment)
            {
                // When stuck to the top or bottom, items run in a row; to the left or right, in a
                // column. Other alignments leave the layout as it is.
                case CornerAlignment.Top:
                case CornerAlignment.Bottom:
                    Reparent(_verticalLayout, _horizontalLayout);
                    break;
                case CornerAlignment.Left:
                case CornerAlignment.Right:
                    Reparent(_horizontalLayout, _verticalLayout);
                    break;
            }
        }

        private Dictionary<string, string> GetColorAttributeNames()
        {
            return Singleton<ColorManager>.Instance.GetAttributeColorMappings();
        }

        private void Clear()
        {
            // Items go back to their pools, hidden, so later Gets can reuse them.
            foreach (ColorLegendPrefab item in new List<ColorLegendPrefab>(_activeLegendItems))
                _colorLegendPrefabPool.Return(item);
            // Tint items go through ReturnTintItem so their saturation and opacity handlers are
            // detached as well.
            foreach (ColorLegendPrefab item in new List<ColorLegendPrefab>(_activeTintLegendItems))
                ReturnTintItem(item);
        }
    }
}

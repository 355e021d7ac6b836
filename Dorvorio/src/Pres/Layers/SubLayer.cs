/*
 * Base for a child layer of a MainLayer, which takes its settings from the parent's settings for
 * its content id and data type. IsEnabled needs both its own and the parent's enabled setting, and
 * IsVisibleByZoom checks the camera zoom against the zoom range. IsVisible combines IsEnabled with
 * the view type, while IsOverrideInactive comes from the subclass. The constructor wires camera,
 * view and settings watchables to these refreshes and registers with LayerManager, and Dispose
 * removes those subscriptions. Settings changes are broadcast through the static
 * OnAnyLayerSettingChanged, which can be paused.
 */
using System;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.DataSourceLayer;
using Dorvorio.Pres.MonoBehaviours.Map.Content;
using Dorvorio.Pres.MonoBehaviours.Map.MapLayers;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.SettingsPanels;
using Dorvorio.Pres.Utils;
using Dorvorio.Shared.Models.GeoJson;
using Dorvorio.Shared.Models.Internal.DataManagement;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.Layers
{
    public abstract class SubLayer : IDisposable
    {

        #region LayerChangeInvoking
        /// <summary>
        /// Shared by all sub layers, so pausing suppresses the broadcast for every layer at once.
        /// </summary>
        private static bool _pauseLayerChangeInvoking;

        public static Action OnAnyLayerSettingChanged;
        #endregion LayerChangeInvoking

        public readonly BoolWatchable IsUsingSettings = new BoolWatchable();
        public readonly BoolWatchable HasDrawData = new BoolWatchable();
        /// <summary>
        /// Starts true, so the layer counts as inactive until the constructor's first refresh.
        /// </summary>
        public readonly BoolWatchable IsOverrideInactive = new BoolWatchable(initialValue: true);
        public readonly BoolWatchable IsEnabled = new BoolWatchable(initialValue: true);
        public readonly BoolWatchable IsVisible = new BoolWatchable(initialValue: true);
        public readonly BoolWatchable IsVisibleByZoom = new BoolWatchable(initialValue: true);

        /// <summary>
        /// Holds one-shot callbacks that run the next time IsOverrideInactive changes to true and
        /// are then cleared.
        /// </summary>
        public Action OnOverrideInactive;

        private static CameraManager _camMan;
        private bool _settingsBoundSubscribed;

        /// <summary>
        /// A name containing "poly" in any letter case gets the polygon sprite; any other name gets
        /// the sprite for the data type.
        /// </summary>
        public virtual Sprite Icon => Name.ToLower().Contains("poly") ? GeoType.Polygon.Sprite() : DataType.Sprite();

        public Guid ContentId { get; }
        /// <summary>
        /// Read from the settings, so renames made through Settings.Name show up here.
        /// </summary>
        public string Name => Settings.Name;

        public DataType DataType { get; }

        public MainLayer Parent { get; private set; }

        public EditableSubLayerSettings Settings { get; }
        public LayerSettingsModel SettingsModel { get; }

        public Action OnDeleting;
        public bool IsDeleting { get; private set; }

        protected SubLayer(string name, Guid contentId, MainLayer parent, DataType dataType)
        {
            ContentId = contentId;
            DataType = dataType;

            Settings = parent.Settings.EnsureSubLayerSetting(contentId, dataType);
            (Settings.LabelSettings as LabelSettings).ApplyDataTypeStandards(dataType);
            Settings.Name = name;
            SettingsModel = dataType.GeoType().AvailableSettings();

            // Parent has to be set before the override refresh and the parent-enabled subscription
            // below, because both read it.
            Parent = parent;

            CamMan.CurrentViewType.OnChanged += RefreshIsVisible;

            CamMan.MapCamera.WatchableCameraZoom.OnValueChanged += RefreshIsVisibleByZoom;

            Settings.WatchableIsEnabled.OnValueChanged += RefreshIsVisible;
            Settings.WatchableZoomRange.OnValueChanged += RefreshIsVisibleByZoom;
            HasDrawData.OnValueChanged += RefreshIsOverrideInactive;
            IsOverrideInactive.OnValueChanged += CheckOverrideInactive;

            // This calls the subclass's GetIsOverrideInactive before the subclass constructor body
            // has run, so that override can rely only on state set up to this point.
            RefreshIsOverrideInactive();

            (new IWatchable[] { Settings.WatchableIsEnabled, Parent.Settings.WatchableIsEnabled })
                .ToList().ForEach(s => s.OnValueChanged += RefreshIsEnabled);

            IsEnabled.OnValueChanged += RefreshIsVisible;
            // A change in zoom visibility only triggers a recompute; IsVisible itself is computed
            // from IsEnabled and the view type.
            IsVisibleByZoom.OnValueChanged += RefreshIsVisible;

            RefreshIsVisibleByZoom();
            RefreshIsEnabled();

            // Forwards the change to the static broadcast unless broadcasting is paused.
            Settings.OnChanged += () =>
            {
                if (!_pauseLayerChangeInvoking)
                {
                    OnAnyLayerSettingChanged?.Invoke();
                }
            };

            // Register layer
            Singleton<LayerManager>.Instance.RegisterSubLayer(this);
        }

        private void CheckOverrideInactive()
        {
            if (IsOverrideInactive)
            {
                OnOverrideInactive?.Invoke();
                OnOverrideInactive = null;
            }
        }

        public void RefreshIsOverrideInactive() => IsOverrideInactive.Value = GetIsOverrideInactive();

        public void RefreshIsEnabled() => IsEnabled.Value = Settings.IsEnabled && Parent.Settings.IsEnabled;

        private void RefreshIsVisibleByZoom()
            => IsVisibleByZoom.Value = Settings.ZoomRange.Includes(CamMan.MapCamera.CameraZoom);

        public void RefreshIsVisible() => RefreshIsVisible(CamMan.CurrentViewType);

        /// <summary>
        /// Example: an enabled layer is visible in the Map or Document view and hidden in any other
        /// view, and a disabled one is hidden in all views.
        /// </summary>
        public void RefreshIsVisible(ViewType viewMode)
            => IsVisible.Value = IsEnabled && (viewMode == ViewType.Map || viewMode == ViewType.Document);

        protected abstract bool GetIsOverrideInactive();

        /// <summary>
        /// Looked up once on first use and cached for all sub layers.
        /// </summary>
        private static CameraManager CamMan => _camMan ?? (_camMan = CameraManager.Instance);

        public bool IsEditable => Parent.Settings.IsEditable;

        public void BindQuickSettings(LayerSettingsPopup settingsPopup)
        {
            // Delete is offered only when the parent settings are editable, and it goes through
            // LayerManager instead of deleting here.
            if (IsEditable)
            {
                settingsPopup.OnDeleteClicked += () =>
                {
                    Singleton<LayerManager>.Instance.DeleteSubLayerWithCancellation(this);
                };
            }

            // A layer without graphics gets no other bindings.
            if (!SettingsModel.HasGraphics)
            {
                return;
            }
            
            // Labels, line thickness, zoom ranges and saturation are bound for every layer with
            // graphics; points, polygon render type, opacity, tint and attributes depend on the
            // settings model.
            settingsPopup.OnLabelsVisibleChanged += enabled => Settings.LabelSettings.IsEnabled = enabled;
            settingsPopup.OnLabelSizeChanged += size => Settings.LabelSettings.Size = size;

            // Point setting
            if (SettingsModel.HasPoints)
            {
                settingsPopup.OnUseClustersChanged += Settings.WatchableUseClusters.Set;
                settingsPopup.OnPointSizeChanged += Settings.WatchablePointSize.Set;
                settingsPopup.OnPointSizeFloatChanged += Settings.WatchablePointSizeFloat.Set;
            }
            settingsPopup.OnLineThicknessChanged += Settings.WatchableLineThickness.Set;

            // Polygon setting
            if (SettingsModel.HasPolygons || SettingsModel.HasPoints)
            {
                settingsPopup.OnPolygonRenderTypeChanged += Settings.WatchablePolygonRenderType.Set;
            }

            settingsPopup.OnLayerRangeChanged += Settings.WatchableZoomRange.Set;
            settingsPopup.OnLabelRangeChanged += range => Settings.LabelSettings.ZoomRange = range;

            if (SettingsModel.Tint.AllowOpacity)
            {
                settingsPopup.OnOpacityChanged += Settings.WatchableOpacity.Set;
                settingsPopup.OnTintToggleChanged += Settings.WatchableTintEnabled.Set;
            }

            settingsPopup.OnSaturationChanged += Settings.WatchableSaturation.Set;

            if (SettingsModel.HasAttributes)
            {
                settingsPopup.OnLayerAttributesChanged += Settings.WatchableColorAttribute.Set;
            }
        }

        /// <summary>
        /// Unpausing fires one broadcast whether or not anything changed, so listeners catch up on
        /// changes suppressed while paused.
        /// </summary>
        public static void SetAnyLayerChangeActionPaused(bool paused)
        {
            _pauseLayerChangeInvoking = paused;
            if (!paused)
            {
                OnAnyLayerSettingChanged?.Invoke();
            }
        }

        /// <summary>
        /// OnDeleting runs before Dispose, while the layer's watchables still have their listeners.
        /// </summary>
        public void DeleteLayer()
        {
            IsDeleting = true;

            OnDeleting?.Invoke();
            Dispose();
        }

        /// <summary>
        /// Subscriptions on the camera and on the parent's settings are removed one by one because
        /// those watchables belong to other objects. The layer's own watchables and settings then
        /// drop all their listeners, and the subclass cleans up last in OnDispose.
        /// </summary>
        public void Dispose()
        {
            CamMan.CurrentViewType.OnChanged -= RefreshIsVisible;
            CamMan.MapCamera.WatchableCameraZoom.OnValueChanged -= RefreshIsVisibleByZoom;
            Parent.Settings.WatchableIsEnabled.OnValueChanged -= RefreshIsEnabled;

            IsUsingSettings.RemoveAllListeners();
            HasDrawData.RemoveAllListeners();
            IsOverrideInactive.RemoveAllListeners();
            IsEnabled.RemoveAllListeners();
            IsVisible.RemoveAllListeners();
            IsVisibleByZoom.RemoveAllListeners();
            Settings.RemoveAllListeners();
            
            OnDispose();
        }

        protected abstract void OnDispose();

        public override string ToString() => Name;
    }
}

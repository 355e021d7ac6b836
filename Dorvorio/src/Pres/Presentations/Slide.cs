/*
 * Holds one slide's saved view state in watchables: name, number, thumbnail, camera navigation,
 * enter speed, layer, filter, surface, UI layout and widget settings, plus a graphics overlay. The
 * constructor builds the overlay and copies a State snapshot in through ChangeTo. It then
 * subscribes every watchable and the overlay, so any later change raises OnChanged, which
 * Presentation listens to. GetState copies the current values back into a State. The Set methods
 * capture live settings from the camera, filter, surface, UI and layer managers, and the Clear
 * methods reset a setting so its Has…Meta check reports it absent.
 */
using System;
using Dorvorio.Core.Managers;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Managers.ContentManagers;
using Dorvorio.Core.Filters;
using Dorvorio.Core.Watchables;
using Dorvorio.Models.ApplicationSettings.Layout;
using Dorvorio.Pres.Layers;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.Surfaces;
using Dorvorio.Shared.Models.Generic.AuditInfo;
using UnityEngine;

namespace Dorvorio.Pres.Presentations
{
    public class Slide
    {
        // Watchables: Good for listeners fields. Hence most fields are Watchable.
        // When not directly needed in inspector, having view of value should be used. 
        // Avoid: When not used, prefer double
        // IMPORTANT: Changes in theses watchables are used for auto save,  
        // In sign of further changes, don't use Watchables directly but use Watchable field.
        readonly Watchable<string> _wName = new Watchable<string>("");
        readonly IntWatchable _wNumber = new IntWatchable(0);
        readonly Watchable<Texture2D> _wThumbnail = new Watchable<Texture2D>();

        readonly Watchable<NavigationProperties> _wNavigationProperties =
            new Watchable<NavigationProperties>();

        readonly FloatWatchable _wEnterSpeed = new FloatWatchable();
        readonly Watchable<LayerStates> _wLayerSettings = new Watchable<LayerStates>();
        readonly SWatchable<FilterSettings> _wFilterSettings = new SWatchable<FilterSettings>();
        readonly SWatchable<SurfaceSettingsPresentation> _wSurfaceSettings = new SWatchable<SurfaceSettingsPresentation>();
        readonly Watchable<UiLayoutSettings> _wUiLayoutSettings = new Watchable<UiLayoutSettings>();
        readonly Watchable<WidgetLayout> _wUiWidgetSettings = new Watchable<WidgetLayout>();

        public Action OnChanged;
        
        /// <summary>
        /// Assigned from the State in ChangeTo; replacing it later does not move the MarkModified
        /// subscription made in the constructor.
        /// </summary>
        public AuditInfo AuditInfo { get; set; }

        public string Name
        {
            get => _wName;
            set => _wName.Value = value;
        }

        public int Number
        {
            get => _wNumber;
            set => _wNumber.Value = value;
        }

        public Texture2D Thumbnail
        {
            get => _wThumbnail;
            set => _wThumbnail.Value = value;
        }

        public NavigationProperties NavigationProperties
        {
            get => _wNavigationProperties;
            set => _wNavigationProperties.Value = value;
        }

        public float EnterSpeed
        {
            get => _wEnterSpeed;
            set => _wEnterSpeed.Value = value;
        }

        public LayerStates LayerSettings
        {
            get => _wLayerSettings;
            set => _wLayerSettings.Value = value;
        }

        public FilterSettings FilterSettings
        {
            get => _wFilterSettings;
            set => _wFilterSettings.Value = value;
        }

        public SurfaceSettingsPresentation SurfaceSettings
        {
            get => _wSurfaceSettings;
            set => _wSurfaceSettings.Value = value;
        }

        public UiLayoutSettings UiLayoutSettings
        {
            get => _wUiLayoutSettings;
            set => _wUiLayoutSettings.Value = value;
        }

        public WidgetLayout UiWidgetsSettings
        {
            get => _wUiWidgetSettings;
            set => _wUiWidgetSettings.Value = value;
        }

        public SlideGraphicsOverlay GraphicsOverlay { get; }

        /// <summary>
        /// HasGraphicsOverlay defers to the overlay; navigation, layer, UI layout and widget
        /// presence are null checks, while filter and surface presence read HasSettings on the
        /// value.
        /// </summary>
        public bool HasGraphicsOverlay => GraphicsOverlay.HasOverlayGraphics;
        public bool HasNavigationMeta => NavigationProperties != null;
        /// <summary>
        /// A null NavigationProperties makes the lifted comparison false, so a slide without
        /// navigation is never a well view.
        /// </summary>
        public bool IsWellViewBuild => NavigationProperties?.ViewType == ViewType.Wellbore;
        public bool HasLayersMeta => LayerSettings != null && LayerSettings != null;
        public bool HasFiltersMeta => FilterSettings.HasSettings;
        public bool HasSurfaceSettingsMeta => SurfaceSettings.HasSettings;
        public bool HasUiLayoutMeta => UiLayoutSettings != null;
        public bool HasUiWidgetsMeta => UiWidgetsSettings != null;

        /// <summary>
        /// Not part of State, so GetState and ChangeTo do not carry it.
        /// </summary>
        public bool OldSlideImageFix { get; set; }

        public Slide(State state)
        {
            // The overlay must exist before ChangeTo, which calls GraphicsOverlay.ChangeTo.
            GraphicsOverlay = new SlideGraphicsOverlay(default(SlideGraphicsOverlay.State));
            // ChangeTo runs before the subscriptions below, so loading the initial values raises
            // no OnChanged.
            ChangeTo(state);
          
            
            // Tracking changes
            foreach (IWatchable watchable in new IWatchable[]
                         { _wName,_wThumbnail,_wNumber, _wNavigationProperties, _wEnterSpeed, _wLayerSettings, _wSurfaceSettings,_wFilterSettings,_wUiLayoutSettings,_wUiWidgetSettings
                         })
                watchable.OnValueChanged += () => OnChanged?.Invoke();
            // Overlay edits are forwarded through the same OnChanged as watchable changes.
            GraphicsOverlay.OnAnyChange += () => OnChanged?.Invoke();
            // A new background sprite becomes the slide thumbnail; a null sprite leaves the
            // thumbnail as it is, and the assignment itself raises OnChanged through _wThumbnail.
            GraphicsOverlay.BackgroundImage.OnSpriteUpdated += (Sprite sprite)=> {
                if (sprite != null) _wThumbnail.Value = sprite.texture;
            };
            // AuditInfo comes from the State applied above; when that is null no MarkModified hook
            // is added.
            if (AuditInfo != null)
            {
                OnChanged += AuditInfo.MarkModified;
            }
        }

        /// <summary>
        /// Copies each State field into its property, so every assignment passes through the
        /// watchable setter; returns this for chaining.
        /// </summary>
        Slide ChangeTo(State state)
        {
            AuditInfo = state.AuditInfo;
            Name = state.Name;
            Thumbnail = state.Thumbnail;
            Number = state.SlideNumber;
            NavigationProperties = state.NavigationProperties;
            EnterSpeed = state.EnterSpeed;
            SurfaceSettings = state.SurfaceSettings;
            LayerSettings = state.LayerSettings;
            FilterSettings = state.FilterSettings;
            SurfaceSettings = state.SurfaceSettings;
            UiLayoutSettings = state.UiLayoutSettings;
            UiWidgetsSettings = state.WidgetLayout;
            // GraphicsOverlay is get-only, so the state is applied to the existing overlay instead
            // of replacing it.
            GraphicsOverlay.ChangeTo(state.GraphicsOverlay);
            return this;
        }

        public void Activate()
        {
            // Activation is handed to the PresentationManager singleton with this slide.
            PresentationManager.Instance.ActivateSlide(this);
        }
        
        public void RefreshCurrentNavigation()
        {
            // Stores a snapshot of the active camera's current state as this slide's navigation.
            NavigationProperties = CameraManager.Instance.ActiveCamera.GetCurrentState();
        }
        
        public void SetCurrentFilterSettings()
        {
            FilterSettings = FilterManager.Instance.GetCurrentFilterSettings();
        }
        public void ClearFilterSettings()
        {
            // Filter and surface settings reset to default, not null, so HasFiltersMeta and
            // HasSurfaceSettingsMeta depend on HasSettings of that default value.
            FilterSettings = default;
        }
        public void SetCurrentSurfaceSettings()
        {
            SurfaceSettings =
                DataManagerFactory.GetSurfaceManager()
                    .GetCurrentSurfaceSetting(); 
        }
        public void ClearSurfaceSettings()
        {
            SurfaceSettings = default;
        }

        public void SetCurrentUiLayout()
        {
            UiLayoutSettings = UiLayoutSettings.Current;
        }

        public void ClearUiLayout()
        {
            // Null marks the layout absent for HasUiLayoutMeta; layers and widgets are cleared the
            // same way.
            UiLayoutSettings = null;
        }
        public void SetCurrentUiWidgetsPrefs()
        {
           UiWidgetsSettings = UiManager.Instance.UiContainer.Widgets.GetCurrentWidgetLayout();
        }

        public void ClearUiWidgetSettings()
        {
            UiWidgetsSettings = null;
        }

        public void SetCurrentLayerSettings()
        {
            LayerSettings = LayerManager.Instance.GetActiveLayerSettings();
        }

        public void ClearLayerSettings()
        {
            LayerSettings = null;
        }
        
        public void UnLoad()
        {
            // Only the background image is disposed; OnChanged and the watchable subscriptions
            // stay attached.
            GraphicsOverlay.BackgroundImage.Dispose();
        }

        /// <summary>
        /// Builds a fresh State from the current property values; Number is stored as SlideNumber
        /// and UiWidgetsSettings as WidgetLayout.
        /// </summary>
        public State GetState() =>
            new State
            {
                AuditInfo = AuditInfo,
                Name = Name,
                Thumbnail = Thumbnail,
                SlideNumber = Number,
                NavigationProperties = NavigationProperties,
                EnterSpeed = EnterSpeed,
                SurfaceSettings = SurfaceSettings,
                LayerSettings = LayerSettings,
                FilterSettings = FilterSettings,
                UiLayoutSettings = UiLayoutSettings,
                WidgetLayout = UiWidgetsSettings,
                GraphicsOverlay = GraphicsOverlay
            };

        /// <summary>
        /// Plain snapshot with no change tracking, used to create a slide and to read its values
        /// back.
        /// </summary>
        public struct State
        {
            public AuditInfo AuditInfo { get; set; }
            public string Name { get; set; }
            public Texture2D Thumbnail { get; set; }
            public int SlideNumber { get; set; }
            public NavigationProperties NavigationProperties { get; set; }
            public float EnterSpeed { get; set; }
            public LayerStates LayerSettings { get; set; }
            public FilterSettings FilterSettings { get; set; }
            public SurfaceSettingsPresentation SurfaceSettings { get; set; }
            public UiLayoutSettings UiLayoutSettings { get; set; }
            public WidgetLayout WidgetLayout { get; set; }
            public SlideGraphicsOverlay GraphicsOverlay { get; set; }
        }
    }
}

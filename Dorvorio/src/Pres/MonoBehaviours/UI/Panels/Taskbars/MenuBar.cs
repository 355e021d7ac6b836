/*
 * Builds the application's top menu bar at runtime and keeps its canvas sorting in step with
 * whether any dropdown is open. Init takes the Canvas, then GenerateTaskbar turns the fixed menu
 * from GetTaskbarMenu into one button per main option, filtering rows by build type. Each button's
 * GroupIsOpen change calls RefreshCanvas, so the bar's canvas overrides sorting only while a group
 * is open. The created buttons are kept in one list, which theming, canvas refresh and button
 * lookup all read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DG.Tweening;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Watchables;
using Dorvorio.IO.ValueStorage;
using Dorvorio.Pres.MonoBehaviours.Container;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Modals;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Attributions;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.ColorEditor;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataModals.PortfolioView;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.DataSources;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.FilterEditor;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Import;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Preferences;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.CustomFilterPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.DataTablePanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.Inspector;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.LayerPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.NewsFeedPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.TagsPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.UsersPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets.ColorLegendWidget;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets.HoverInfoWidget;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets.Minimap;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets.PresentationController;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets.ToolsWidget;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars
{
    /// <summary>
    /// Must be initialised through Init before SetTheme, GetMenuButton or any open-state change,
    /// since those read the button list and the cached Canvas that Init fills.
    /// </summary>
    public class MenuBar : MonoBehaviour
    {
        /// <summary>
        /// One top-level menu entry: the button text plus the rows shown in its dropdown, in
        /// display order.
        /// </summary>
        private class MainOption
        {
            public readonly string Text;
            public readonly Option[] Options;

            public MainOption(string text, Option[] options)
            {
                Text = text;
                Options = options;
            }
        }

        /// <summary>
        /// Pairs a menu row with the build or platform condition under which GenerateTaskbar keeps
        /// it; a row with no target given defaults to All and is always kept.
        /// </summary>
        private class Option
        {
            public readonly IMenuRow Content;
            public readonly PlatformTarget PlatformTarget;

            public Option(IMenuRow content, PlatformTarget target = PlatformTarget.All)
            {
                Content = content;
                PlatformTarget = target;
            }
        }

        /// <summary>
        /// One button per main option, in the same order as GetTaskbarMenu returns them; empty
        /// until Init has run.
        /// </summary>
        private readonly List<MenuBarButtonPrefab> _mainButtons = new List<MenuBarButtonPrefab>();

        /// <summary>
        /// Cached on first read of RectTr so GetComponent runs only once; the created buttons are
        /// parented to this transform.
        /// </summary>
        private RectTransform _rectTr;
        public RectTransform RectTr => _rectTr ?? (_rectTr = GetComponent<RectTransform>());
        [SerializeField] private MenuBarButtonPrefab _mainOptionPrefab;

        /// <summary>
        /// Icons shown beside the three rows of the Views menu.
        /// </summary>
        [Header("Icons")]
        [SerializeField] private Sprite _mapViewIcon;
        [SerializeField] private Sprite _wellViewIcon;
        [SerializeField] private Sprite _prodProfileViewIcon;

        /// <summary>
        /// Set in Init; RefreshCanvas writes its overrideSorting flag.
        /// </summary>
        private Canvas _canvas;

        /// <summary>
        /// Texts of two main options, public so other code can name those menus without repeating
        /// the strings.
        /// </summary>
        public const string Windows = "Windows";
        public const string Widgets = "Widgets";

        /// <summary>
        /// Sorting order 2 only takes effect while overrideSorting is true, so at start the bar
        /// uses its parent's sorting until a dropdown opens.
        /// </summary>
        public void Init()
        {
            _canvas = GetComponent<Canvas>();
            _canvas.sortingOrder = 2;
            _canvas.overrideSorting = false;

            // The canvas must be assigned before the buttons exist, because each button's
            // open-state handler calls RefreshCanvas, which reads _canvas.
            GenerateTaskbar();
            // Brings overrideSorting in line with the buttons' initial open state, since no change
            // event has fired yet.
            RefreshCanvas();
        }

        /// <summary>
        /// Creates a button per main option under this transform and passes it only the rows that
        /// pass the build filter, so filtered rows never reach the button at all.
        /// </summary>
        private void GenerateTaskbar()
        {
            foreach (var mainOption in GetTaskbarMenu())
            {
                var mainOptionInstance = Instantiate(_mainOptionPrefab, RectTr);
                // Rows are filtered here rather than in GetTaskbarMenu, so the menu definition can
                // list every row with its target.
                var subOptions = mainOption.Options.Where(IsPlatformValid).Select(o => o.Content).ToArray();
                mainOptionInstance.Init(mainOption.Text, subOptions);
                // Every button reports open and close through this subscription, which is how the
                // canvas knows whether any dropdown is showing.
                mainOptionInstance.GroupIsOpen.OnValueChanged += RefreshCanvas;
                _mainButtons.Add(mainOptionInstance);
            }

            // Decides per row whether it is shown in the current build, reading the build type
            // from SceneInitBase.
            static bool IsPlatformValid(Option option)
            {
                if (option.PlatformTarget == PlatformTarget.All) return true;
                // DevUatOnly rows are kept only in Development or Beta builds; in any other build
                // they fall through to the final return, which gives false for them.
                if (option.PlatformTarget == PlatformTarget.DevUatOnly && (SceneInitBase.CurrentBuildType == SceneInitBase.BuildType.Development ||
                                                                           SceneInitBase.CurrentBuildType == SceneInitBase.BuildType.Beta)) return true;
                return option.PlatformTarget == PlatformTarget.WindowsOnly;
            }
        }

        /// <summary>
        /// Returns the complete menu tree; the singletons read here are captured by the row
        /// lambdas, and method groups such as UiManager.Instance.ToggleFullscreenMode are bound to
        /// the instance present when Init runs.
        /// </summary>
        private MainOption[] GetTaskbarMenu()
        {
            var widgetsContainer = UiManager.Instance.UiContainer.Widgets;
            var modals = UiManager.Instance.Canvases.MainCanvas.ModalsContainer;
            var camMan = CameraManager.Instance;
            var deleteWarning = UiManager.Instance.Canvases.MainCanvas.DeleteWarning;

            // Two-line prompt text for the Clear settings confirmation, joined with a newline.
            string clearSettingsNote = "This will close Dorvorio";
            clearSettingsNote += "\nwhen finished";

            // Main options appear left to right in this order, and rows top to bottom; separator
            // and spacing rows take slots in the row arrays like any other option.
            return new[]
            {
                new MainOption("File", new[]
                {
                    new Option(new LabeledAction("Load data", () => modals.Open<LayersModal>())),
                    new Option(new LabeledAction("Data sources (old)", () => modals.Open<DataSourcesModal>()), PlatformTarget.DevUatOnly),
                    new Option(new LabeledAction("Import", () => modals.Open<ImportModal>()), PlatformTarget.WindowsOnly),

                    new Option(new LabeledAction("Exit Dorvorio", () => { deleteWarning.SetWarning(null, PlatformSpecificCodeSwitcher.QuitApplication, "Exit", "Exit Dorvorio?"); }),
                        PlatformTarget.WindowsOnly)
                }),

                new MainOption("Edit", new[]
                {
                    new Option(new LabeledAction("Filter editor", () => modals.Open<AdvancedFilterModal>())),
                    new Option(new LabeledAction("Color editor", () => modals.Open<ColorDataModal>())),
                    new Option(new MenuRowSpacing(MenuRowSpacingType.SeparatorLine)),
                    new Option(new LabeledAction("Take screenshots", () => UiManager.Instance.TakeScreenshot())),
                    new Option(new LabeledAction("Toggle fullscreen", UiManager.Instance.ToggleFullscreenMode)),
                    new Option(new MenuRowSpacing(MenuRowSpacingType.SeparatorLine)),
                    new Option(SubMenu.OptionsPopup("Debug", 
                        new LabeledAction("Go to log folder", OpenPlayerLogDirectory),
                        new LabeledAction("Reset UI layout", UiManager.Instance.ResetDockedLayout), 
                        new LabeledAction("Clear settings", () =>
                            {
                                // The settings delete is handed to the warning dialog together
                                // with a Yes label and the two-line note, instead of running
                                // directly from the menu click.
                                deleteWarning.SetWarning(null,CloudJsonValueStorage.DeleteAllCloudPrefs, "Yes", clearSettingsNote);
                            })
                        )),
                    new Option(new LabeledAction("Trigger Sentry error", () => Sentry.SentrySdk.CaptureMessage("Triggered error from Menu bar", Sentry.SentryLevel.Info)), PlatformTarget.DevUatOnly),
                    new Option(new MenuRowSpacing(MenuRowSpacingType.SeparatorLine)),
                    new Option(new LabeledAction("Preferences", () => modals.Open<PreferencesModal>()))
                }),
                
                new MainOption("Views", new[]
                {
                    new Option(new LabeledAction("Map view", _mapViewIcon, () => { camMan.ForceEnterMapView(); })),
                    new Option(new LabeledAction("Well view", _wellViewIcon, () => camMan.ActivateCamera(camMan.WellpathCamera, true))),
                    new Option(new LabeledAction("Portfolio view", _prodProfileViewIcon, PortfolioViewModal.OpenByScenario)),
                }),

                new MainOption(Windows, new[]
                {
                    new Option(new LabeledToggleAction("Layers", MainPanels.SetOpen<LayersPanel>, MainPanels.IsOpen<LayersPanel>)),
                    new Option(new LabeledToggleAction("Inspector", MainPanels.SetOpen<InspectorPanel>, MainPanels.IsOpen<InspectorPanel>)),
                    new Option(new MenuRowSpacing(MenuRowSpacingType.SeparatorLine)),
                    new Option(new LabeledToggleAction("Quick filters", MainPanels.SetOpen<FilterPanel>, MainPanels.IsOpen<FilterPanel>)),
                    new Option(new LabeledToggleAction("Advanced filters", MainPanels.SetOpen<CustomFilterPanel.CustomFilterPanel>, MainPanels.IsOpen<CustomFilterPanel.CustomFilterPanel>)),
                    new Option(new LabeledToggleAction("Strat filter", MainPanels.SetOpen<BelnezaPanel.BelnezaPanel>, MainPanels.IsOpen<BelnezaPanel.BelnezaPanel>)),
                    new Option(new MenuRowSpacing(MenuRowSpacingType.SeparatorLine)),
                    new Option(new LabeledToggleAction("Tags (beta)", MainPanels.SetOpen<TagsPanel.TagsPanel>, MainPanels.IsOpen<TagsPanel.TagsPanel>)),
                    new Option(new LabeledToggleAction("Attribute table", MainPanels.SetOpen<DataTablePanel.DataTablePanel>, MainPanels.IsOpen<DataTablePanel.DataTablePanel>)),
                    new Option(new LabeledToggleAction("Users", MainPanels.SetOpen<UserPanel>, MainPanels.IsOpen<UserPanel>)),
                    new Option(new LabeledToggleAction("News feed", MainPanels.SetOpen<NewsFeedPanel.NewsFeedPanel>, MainPanels.IsOpen<NewsFeedPanel.NewsFeedPanel>), PlatformTarget.DevUatOnly),
                    new Option(SubMenu.OptionsPopup("Close", 
                        new LabeledAction("Close all info windows", UiManager.Instance.CloseAllInfoPanels), 
                        new LabeledAction("Close all windows", UiManager.Instance.CloseAllPanels)))
                }),
                
                new MainOption(Widgets, new[]
                {
                    new Option(new LabeledToggleAction("Tools", widgetsContainer.SetOpen<ToolsWidget>, widgetsContainer.IsOpen<ToolsWidget>)),
                    new Option(new LabeledToggleAction("Presentation player", widgetsContainer.SetOpen<PresentationPlayerWidget>, widgetsContainer.IsOpen<PresentationPlayerWidget>)),
                    new Option(new MenuRowSpacing(MenuRowSpacingType.SeparatorLine)),
                    new Option(new LabeledToggleAction("Hover info", widgetsContainer.SetOpen<HoverInfoWidget>, widgetsContainer.IsOpen<HoverInfoWidget>)),
                    new Option(new LabeledToggleAction("Filter info", widgetsContainer.SetOpen<FilterInfoWidget>, widgetsContainer.IsOpen<FilterInfoWidget>), PlatformTarget.DevUatOnly),
                    new Option(new LabeledToggleAction("Context map", widgetsContainer.SetOpen<MinimapWidget>, widgetsContainer.IsOpen<MinimapWidget>)),
                    new Option(new LabeledToggleAction("North arrow", widgetsContainer.SetOpen<NorthArrowWidget>, widgetsContainer.IsOpen<NorthArrowWidget>)),
                    new Option(new LabeledToggleAction("Map ruler", widgetsContainer.SetOpen<MapRulerWidget>, widgetsContainer.IsOpen<MapRulerWidget>)),
                    new Option(new LabeledToggleAction("Color legend", widgetsContainer.SetOpen<ColorLegendWidget>, widgetsContainer.IsOpen<ColorLegendWidget>)),
                    new Option(new LabeledToggleAction("Surface legend", widgetsContainer.SetOpen<SurfaceLegendWidget>, widgetsContainer.IsOpen<SurfaceLegendWidget>)),
                    new Option(new MenuRowSpacing(MenuRowSpacingType.SeparatorLine)),
                    new Option(new LabeledToggleAction("Logo", widgetsContainer.SetOpen<LogoWidget>, widgetsContainer.IsOpen<LogoWidget>)),
                    new Option(new LabeledToggleAction("Mapbox attribution", widgetsContainer.SetOpen<MapboxAttributionsWidget>, widgetsContainer.IsOpen<MapboxAttributionsWidget>)),
                    new Option(new MenuRowSpacing(MenuRowSpacingType.SeparatorLine)),
                    new Option(new LabeledToggleAction("Statistics", widgetsContainer.SetOpen<DebugWidget>, widgetsContainer.IsOpen<DebugWidget>))
                }),
                
                new MainOption("Help", new[]
                {
                    new Option(new LabeledAction("What's new", () => modals.Open<WhatsNewModal>())),
                    new Option(new UrlAction("Open website", DorvorioConstants.DorvorioCommercialWebsiteUrl)),
                    new Option(new UrlAction("Documentation", DorvorioConstants.DorvorioDocumentationUrl)),
                    new Option(new UrlAction("Contact support", DorvorioConstants.DorvorioCustomerCenterUrl)),
                    new Option(new UrlAction("Terms of service", DorvorioConstants.DorvorioTermsOfService)),
                    new Option(new MenuRowSpacing(MenuRowSpacingType.SeparatorLine)),
                    new Option(new LabeledAction("Attributions", () => modals.Open<AttributionsModal>())),
                    new Option(new MenuRowSpacing(MenuRowSpacingType.Space)),
                    new Option(new MenuRowText($"Current version {GetVersionText()}", MenuRowTextType.Header)),
                })
            };
        }

        /// <summary>
        /// Passes the persistent data directory path to Application.OpenURL, which lets the
        /// operating system open that location.
        /// </summary>
        private void OpenPlayerLogDirectory()
        {
            Application.OpenURL(Application.persistentDataPath);
        }

        /// <summary>
        /// Forwards the style to every created button; before Init the list is empty and nothing is
        /// styled.
        /// </summary>
        public void SetTheme(IUiStyle style)
        {
            foreach (var button in _mainButtons)
            {
                button.SetTheme(style);
            }
        }

        /// <summary>
        /// Called after Init and on every GroupIsOpen change of any button.
        /// </summary>
        private void RefreshCanvas()
        {
            // True while at least one button reports its group open, lifting the bar to its own
            // sorting order of 2; once all groups close it returns to inherited sorting.
            _canvas.overrideSorting = _mainButtons.HasAny(ui => ui.GroupIsOpen.Value);
        }

        /// <summary>
        /// Matches on the GameObject name rather than the menu text, and the first button with that
        /// name wins; with no match FirstOrDefault yields null before RectTr() is called.
        /// </summary>
        public RectTransform GetMenuButton(string optionName)
        {
            return _mainButtons.FirstOrDefault(ui => ui.gameObject.name == optionName).RectTr();
        }

        /// <summary>
        /// Builds the text for the version header row in the Help menu; it runs once, when
        /// GetTaskbarMenu is built during Init.
        /// </summary>
        private static string GetVersionText()
        {
            string suffix = string.Empty;
            
            // The two checks are independent, but a build type has one value, so at most one of
            // them sets the suffix.
            if (SceneInitBase.CurrentBuildType == SceneInitBase.BuildType.Development)
            {
                suffix = "(development)";
            }

            if (SceneInitBase.CurrentBuildType == SceneInitBase.BuildType.Beta)
            {
                suffix = "(beta)";
            }

            // Gives "v.", the application version, a space and the suffix, for example the version
            // followed by "(beta)" in a Beta build; other build types get an empty suffix.
            return $"v.{Application.version} {suffix}";
        }
    }
}

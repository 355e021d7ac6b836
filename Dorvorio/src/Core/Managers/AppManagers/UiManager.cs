using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.MonoBehaviours.Container;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases.MainCanvasUtility;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.UI.Modals;
using Dorvorio.Pres.MonoBehaviours.UI.Panels;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.CustomFilterPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.DataTablePanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.ViewModels.ScriptableViewModels;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.InformationPanel.Views.Generic.Scriptable;
using Dorvorio.Pres.MonoBehaviours.UI.Utility;
using Dorvorio.Pres.Utils;
using Dorvorio.Startup;
using UnityEngine;
using UnityEngine.UI;
using Application = UnityEngine.Application;
using SectionRef = Dorvorio.Pres.MonoBehaviours.UI.Dockables.UiSectionRef;

namespace Dorvorio.Core.Managers.AppManagers
{
    /// <summary>
    /// Owns the UI: makes the main canvas and the map widgets from the prefab container, builds the
    /// panel layout, and opens, closes and lays out panels for the rest of the program.
    /// </summary>
    public class UiManager : AbstractManager
    {
        /// <summary>
        /// What a block of the panel layout is; stored in layouts, so values are only appended.
        /// Section, Popup and HoverPopup are the information windows.
        /// </summary>
        public enum UiSectionRef
        {
            Section,
            Popup,
            HoverPopup,
            Table,
            CustomFilter,
            Filters,
            Empty,
            Group
        }

        private static UiManager _instance;
        public static UiManager Instance => GetInstance(ref _instance);

        public static bool IsInitialized { get; private set; }
        private static event Action Initialized;

        /// <summary>
        /// True while BuildLayout places panels; panels then leave their placement and visuals to
        /// it, and layout changes are not saved.
        /// </summary>
        public static bool LayoutBuildingInProgress { get; private set; }

        public PrefabContainer PrefabContainer { get; private set; }
        public UiContainer UiContainer => PrefabContainer.UiContainer;
        public Canvases Canvases { get; private set; }
        public ModalsContainer Modals => Canvases.MainCanvas.ModalsContainer;
        public Timeline Timeline { get; } = new Timeline();

        protected override void Init()
        {
            PrefabContainer = FindObjectOfType<PrefabContainer>();

            // Canvases is set before the main canvas initialises, because its parts reach the
            // canvas through this manager.
            Canvases = new Canvases();
            Canvases.Init(UiContainer);
            Canvases.MainCanvas.Init();
            UiContainer.Widgets.Init(Canvases.MainCanvas.WidgetContainer.RectTr());

            StartCoroutine(BuildLayout(ApplicationSettings.UserPreferences?.UiLayoutSettings));

            IsInitialized = true;
            Initialized?.Invoke();
            Initialized = null;
        }

        /// <summary>
        /// Runs the call now if the UI is made, otherwise once it is.
        /// </summary>
        public static void OnInitialized(Action call)
        {
            if (IsInitialized) call();
            else Initialized += call;
        }

        #region Layout

        /// <summary>
        /// Replaces the panel layout with the given one (the default when null): the docked tree is
        /// rebuilt block by block, floating panels are put back where they were, and open panels
        /// the layout does not hold are closed.
        /// </summary>
        public IEnumerator BuildLayout(UiLayoutSettings layout)
        {
            layout ??= UiLayoutSettings.Default;
            LayoutBuildingInProgress = true;

            var mainCanvas = Canvases.MainCanvas;
            var root = mainCanvas.DockedPanelsRoot;
            ClearDockedLayout(root);

            var placed = new List<UiPanel>();
            BuildGroup(root, layout.DockedLayout ?? UiLayoutSettings.Default.DockedLayout, AlignmentAxis.Horizontal, placed);

            foreach (var freeMovingRef in layout.FreeMovingPanels ?? new UiFreeMovingRef[0])
            {
                var panel = GetPanel(freeMovingRef.Type, freeMovingRef.Params);
                if (!panel) continue;
                panel.SetOpenProperties(true);
                panel.SetFreeMovingSetting(freeMovingRef.FreeMovingSetting);
                placed.Add(panel);
            }

            foreach (var panel in UiPanel.Instances.Where(p => p && p.IsOpen && !placed.Contains(p)).ToArray())
            {
                panel.Close();
            }

            foreach (var panel in placed)
            {
                panel.RefreshFreeMovingVisuals();
            }

            yield return null;
            LayoutBuildingInProgress = false;
        }

        public void ResetDockedLayout() => StartCoroutine(BuildLayout(UiLayoutSettings.Default));

        /// <summary>
        /// Takes every panel and the empty space out of the docked tree and removes its groups, so
        /// only the root is left.
        /// </summary>
        private void ClearDockedLayout(DockGroup root)
        {
            foreach (var panel in root.GetComponentsInChildren<UiPanel>(true))
            {
                panel.ClearAllNeighbours();
                panel.SetFreeMovingParent();
            }

            var emptySpace = Canvases.MainCanvas.UiEmptySpace;
            emptySpace.ClearAllNeighbours();
            emptySpace.SetParent(root.RectTr);

            foreach (var group in root.GetComponentsInChildren<DockGroup>(true).Where(g => g != root))
            {
                group.RectTr.SetParent(null);
                Destroy(group.gameObject);
            }
        }

        /// <summary>
        /// Lays the group's children side by side along its axis, left to right or top to bottom.
        /// Spans are fractions of the group, or pixels when the group holds the empty space, which
        /// then takes what the others leave. Nested groups run along the other axis.
        /// </summary>
        private void BuildGroup(DockGroup group, SectionRef groupRef, AlignmentAxis axis, List<UiPanel> placed)
        {
            var children = (groupRef.Children ?? new SectionRef[0])
                .Select(childRef => (Ref: childRef, Block: MakeBlock(childRef, group, axis, placed)))
                .Where(child => child.Block)
                .ToList();
            if (children.Count == 0) return;

            var length = axis == AlignmentAxis.Horizontal ? group.Width : group.Height;
            var hasEmpty = children.Any(child => child.Block.IsUiEmptySpace);
            var spans = children.Select(child => hasEmpty
                ? (child.Block.IsUiEmptySpace ? 0f : (length > 0 ? child.Ref.Size / length : 0f))
                : child.Ref.Size).ToArray();

            if (hasEmpty)
            {
                var emptyIndex = children.FindIndex(child => child.Block.IsUiEmptySpace);
                spans[emptyIndex] = Mathf.Max(0f, 1f - spans.Sum());
            }
            else
            {
                var total = spans.Sum();
                for (var i = 0; i < spans.Length; i++) spans[i] = total > 0 ? spans[i] / total : 1f / spans.Length;
            }

            var position = 0f;
            for (var i = 0; i < children.Count; i++)
            {
                var rectTr = children[i].Block.RectTr;
                children[i].Block.SetParent(group.RectTr);
                rectTr.pivot = Vector2.one * 0.5f;
                if (axis == AlignmentAxis.Horizontal)
                    rectTr.SetAnchors(new Vector2(position, 0f), new Vector2(position + spans[i], 1f));
                else
                    rectTr.SetAnchors(new Vector2(0f, 1f - position - spans[i]), new Vector2(1f, 1f - position));
                rectTr.ResetOffset();
                position += spans[i];
            }

            group.Refresh(false);

            foreach (var (childRef, block) in children)
            {
                if (block is DockGroup childGroup) BuildGroup(childGroup, childRef, axis.Opposite(), placed);
            }
        }

        private UiBlock MakeBlock(SectionRef sectionRef, DockGroup parent, AlignmentAxis parentAxis, List<UiPanel> placed)
        {
            switch (sectionRef.Type)
            {
                case UiSectionRef.Empty:
                    return Canvases.MainCanvas.UiEmptySpace;
                case UiSectionRef.Group:
                    return UiSetupProvider.NewRectTransformObject("DockGroup", parent.RectTr).gameObject
                        .AddComponent<DockGroup>().Init(parentAxis.Opposite(), false);
                default:
                    var panel = GetPanel(sectionRef.Type, sectionRef.Params);
                    if (!panel) return null;
                    panel.SetOpenProperties(true);
                    placed.Add(panel);
                    return panel;
            }
        }

        /// <summary>
        /// The main panel a layout block stands for, with its stored state applied. Information
        /// windows are not rebuilt from a layout, so they give null.
        /// </summary>
        private static UiPanel GetPanel(UiSectionRef type, string[] parameters)
        {
            switch (type)
            {
                case UiSectionRef.Table:
                    var table = MainPanels.GetPanel<DataTablePanel>();
                    return parameters != null && parameters.Length > 0 ? table.SetSettings(parameters[0]) : table;
                case UiSectionRef.Filters:
                    return MainPanels.GetPanel<FilterPanel>();
                case UiSectionRef.CustomFilter:
                    return MainPanels.GetPanel<CustomFilterPanel>();
                default:
                    return null;
            }
        }

        #endregion

        #region Panels

        /// <summary>
        /// Called by a panel that has closed: it is destroyed, or kept under the closed panels root
        /// to be opened again.
        /// </summary>
        public void OnCloseUiPanel(UiPanel panel)
        {
            if (panel.DestroyOnClose) Destroy(panel.gameObject);
            else panel.SetParent(Canvases.MainCanvas.ClosedPanelsRoot);
        }

        public void CloseAllPanels()
        {
            foreach (var panel in UiPanel.Instances.Where(p => p && p.IsOpen).ToArray()) panel.Close();
        }

        public void CloseAllInfoPanels()
        {
            foreach (var panel in UiPanel.Instances.Where(p => p && p.IsOpen && p.SectionRef.IsUiPanel()).ToArray()) panel.Close();
        }

        /// <summary>
        /// Opens an info panel with the content of an asset view model (a custom pin's).
        /// </summary>
        public void MakeGenericInfoPanelFromScriptableObject(InfoPanelFromScriptableViewModel viewModel)
        {
            InfoPanel.OpenInfoPanel(new GenericInfoPanelView(viewModel));
        }

        public void AddToDataTable(IEnumerable<MapObject> mapObjects)
        {
            MainPanels.SetOpen<DataTablePanel>(true);
            MainPanels.GetPanel<DataTablePanel>().AddToTablePanel(mapObjects);
        }

        #endregion

        #region Screen

        public void ScaleCanvases(float scaleFactor)
        {
            foreach (var scaler in FindObjectsOfType<CanvasScaler>()) scaler.scaleFactor = scaleFactor;
        }

        /// <summary>
        /// Switches between a borderless full-screen window and a window, at the largest
        /// resolution.
        /// </summary>
        public void ToggleFullscreenMode()
        {
            var resolution = Screen.resolutions[Screen.resolutions.Length - 1];
            var mode = Screen.fullScreenMode == FullScreenMode.Windowed ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
            Screen.SetResolution(resolution.width, resolution.height, mode);
        }

        /// <summary>
        /// Saves the screen as a PNG named after the screenshot preferences and the time, in the
        /// chosen folder or the application's data folder, and offers to open the folder.
        /// </summary>
        public void TakeScreenshot()
        {
            var preferences = ApplicationSettings.UserPreferences;
            var folder = string.IsNullOrWhiteSpace(preferences?.ScreenshotExportPath) ? Application.persistentDataPath : preferences.ScreenshotExportPath;
            var name = string.IsNullOrWhiteSpace(preferences?.ScreenshotName) ? Application.productName : preferences.ScreenshotName;
            var path = Path.Combine(folder, $"{name}_{DateTime.Now:yyyyMMdd_HHmmss}.png");

            Directory.CreateDirectory(folder);
            ScreenCapture.CaptureScreenshot(path);
            Canvases.MainCanvas.PopupNotification.SetMessage("Screenshot saved:\n" + path, ActionType.OpenFolder, () => Application.OpenURL(folder));
        }

        #endregion
    }
}

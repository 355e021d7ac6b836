/*
 * Checks that the filters panel, when its layout setting says docked, docks under the main canvas'
 * docked panels root on opening. On closing it must undock and move under the closed panels root,
 * and on reopening it must dock again. The panel is closed before the setting is written, so the
 * first open starts from a closed panel and reads the new setting.
 */
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Pres.MonoBehaviours.UI.Dockables;
using Dorvorio.Pres.MonoBehaviours.UI.Panels;
using Dorvorio.Pres.MonoBehaviours.UI.Panels.FiltersPanel;
using Dorvorio.Startup;
using Dorvorio.Tests.TestSupport;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// A main panel opened, closed and opened again in the started program, where the user's
    /// layout setting keeps it docked.
    /// </summary>
    [Collection("FrameLoop")]
    public class MainPanelsTests
    {
        [Fact]
        public void ADockedPanelUndocksWhenClosedAndDocksAgainWhenReopened()
        {
            _ = MainScene.Started;
            var canvas = UiManager.Instance.Canvases.MainCanvas;
            MainPanels.SetOpen<FilterPanel>(false);
            ApplicationSettings.UserPreferences.MainPanelsIndividualLayoutSettings.Filters =
                new IndividualLayoutSetting { IsDocked = true, EmptySpaceAlignment = Alignment.Right, DockedSize = 300 };

            MainPanels.OpenPanel<FilterPanel>();
            var panel = MainPanels.GetPanel<FilterPanel>();

            Assert.True(panel.IsOpen);
            Assert.True(panel.IsDocked);
            Assert.Same(canvas.DockedPanelsRoot, panel.DockParent);

            MainPanels.SetOpen<FilterPanel>(false);
            // The close is checked after two frames, but the reopen is checked with no frame in
            // between, so docking on open must happen within the SetOpen call.
            FrameLoop.Run(2);

            Assert.False(MainPanels.IsOpen<FilterPanel>());
            Assert.False(panel.IsDocked);
            Assert.Same(canvas.ClosedPanelsRoot, panel.transform.parent);

            MainPanels.SetOpen<FilterPanel>(true);

            Assert.True(panel.IsDocked);
            Assert.Same(canvas.DockedPanelsRoot, panel.DockParent);
        }
    }
}

using Dorvorio.Player;
using Dorvorio.Pres.MonoBehaviours.UI.Widgets.HoverInfoWidget;
using Dorvorio.Tests.TestSupport;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// A widget of the started program closed with its own button, reopened from the Widgets menu
    /// and closed with its own button again.
    /// </summary>
    [Collection("FrameLoop")]
    public class WidgetsTests
    {
        [Fact]
        public void AWidgetReopenedFromTheWidgetsMenuIsLockedAndClosedWithItsOwnButtons()
        {
            _ = MainScene.Started;
            var widget = Commands.Find("MainCanvasPrefab(Clone)/WidgetContainer/HoverInfoWidget").GetComponent<HoverInfoWidget>();
            var path = "MainCanvasPrefab(Clone)/WidgetContainer/HoverInfoWidget/";
            Commands.Click(Commands.Find(path + "UiWidgetController(Clone)/_closeButtonRow/_closeButton"));
            Assert.False(widget.IsOpen);

            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/MainTaskbar/MenuBar/Widgets/_clickHandler"));
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/PopupsContainer/_popupPrefabs_OptionsPopup(Clone)/Hover info/_buttonRow/_button"));
            Assert.True(widget.IsOpen);
            // The pointer on the widget shows its buttons.
            Commands.Click(Commands.Find(path + "_backgroundImageRow/_backgroundImage"));
            Commands.Click(Commands.Find(path + "UiWidgetController(Clone)/_lockToggleRow/_lockToggle"));
            Assert.True(widget.IsLocked);
            Commands.Click(Commands.Find(path + "UiWidgetController(Clone)/_lockToggleRow/_lockToggle"));
            Commands.Click(Commands.Find(path + "UiWidgetController(Clone)/_closeButtonRow/_closeButton"));

            Assert.False(widget.IsOpen);
        }
    }
}

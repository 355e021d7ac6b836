/*
 * Opens the attributions modal through the main canvas' modals container and checks that it is
 * shown as the container's only open modal. It then checks that clicking the container's own close
 * button leaves no modal open.
 */
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Player;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Attributions;
using Dorvorio.Tests.TestSupport;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Ui
{
    /// <summary>
    /// The main canvas' modals container in the started program: one modal open at a time.
    /// </summary>
    [Collection("FrameLoop")]
    public class ModalsContainerTests
    {
        [Fact]
        public void AnOpenedModalShowsUntilItsCloseButtonIsClicked()
        {
            _ = MainScene.Started;
            var modals = UiManager.Instance.Canvases.MainCanvas.ModalsContainer;

            var modal = modals.Open<AttributionsModal>();
            FrameLoop.Run(2);

            Assert.True(modal.IsOpen);
            Assert.True(modal.gameObject.activeInHierarchy);
            Assert.True(modals.HasOpenModal);
            Assert.Same(modal, modals.CurrentOpenModal.Value);

            // The close button belongs to the container, not to the modal; the 20 frames let the
            // close finish.
            Commands.Click(modals.transform.Find("_closeButtonRow/_closeButton").gameObject);
            FrameLoop.Run(20);

            Assert.False(modal.IsOpen);
            Assert.False(modals.HasOpenModal);
            Assert.Null(modals.CurrentOpenModal.Value);
        }
    }
}

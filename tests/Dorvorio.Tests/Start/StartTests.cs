using System.Net;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Player;
using Dorvorio.Pres.MonoBehaviours.UI.Modals.Attributions;
using Dorvorio.Pres.MonoBehaviours.UI.Modals;
using Dorvorio.Startup;
using Dorvorio.Tests.TestSupport;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Start
{
    /// <summary>
    /// The start as the user sees it: the main scene, built as the Player builds it, against the
    /// backend stand-in (the scene the later UI tests share).
    /// </summary>
    [Collection("FrameLoop")]
    public class StartTests
    {
        [Fact]
        public void SigningInRunsTheStartupAndOpensTheLayersModalAndAMenuRowOpensItsModal()
        {
            ServicePointManager.ServerCertificateValidationCallback = null;
            MainScene.SignIn();

            Assert.True(FrameLoop.RunUntil(() => SceneInitBase.InitializationFinished, 5000));
            // The scene's CertificateUpdater has read the shipped CA bundle.
            Assert.NotNull(ServicePointManager.ServerCertificateValidationCallback);
            var modals = UiManager.Instance.Canvases.MainCanvas.ModalsContainer;
            Assert.IsType<LayersModal>(modals.CurrentOpenModal.Value);

            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/MainTaskbar/MenuBar/Help/_clickHandler"));
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/PopupsContainer/_popupPrefabs_OptionsPopup(Clone)/Attributions/_buttonRow/_button"));
            Assert.IsType<AttributionsModal>(modals.CurrentOpenModal.Value);
        }
    }
}

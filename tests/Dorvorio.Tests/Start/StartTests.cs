using System;
using System.IO;
using System.Linq;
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
        public void SigningInRunsTheStartupAndOpensTheLayersModalAndAMenuRowOpensItsModalOrItsOneLink()
        {
            ServicePointManager.ServerCertificateValidationCallback = null;
            MainScene.SignIn();

            Assert.True(FrameLoop.RunUntil(() => SceneInitBase.InitializationFinished, 5000));
            // The scene's CertificateUpdater has read the shipped CA bundle.
            Assert.NotNull(ServicePointManager.ServerCertificateValidationCallback);
            var modals = UiManager.Instance.Canvases.MainCanvas.ModalsContainer;
            Assert.IsType<LayersModal>(modals.CurrentOpenModal.Value);

            // The Layers modal is made fullscreen; a modal opened over it leaves that as it is.
            Commands.Click(Commands.Find("MainCanvasPrefab(Clone)/ModalsContainer/_fullscreenButtonRow/_fullscreenButton"));
            Assert.True(modals.GetModal<LayersModal>().FullscreenOn);

            // Help opened three times (a click on the open menu closes it) deals its pooled rows out
            // anew each time: a link row opens its one link once, and Attributions none.
            var help = Commands.Find("MainCanvasPrefab(Clone)/MainTaskbar/MenuBar/Help/_clickHandler");
            var rows = "MainCanvasPrefab(Clone)/PopupsContainer/_popupPrefabs_OptionsPopup(Clone)/";
            var console = Console.Out;
            var opened = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(opened));
            try
            {
                for (var i = 0; i < 5; i++)
                    Commands.Click(help);
                Commands.Click(Commands.Find(rows + "Documentation/_buttonRow/_button"));
                Commands.Click(help);
                Commands.Click(Commands.Find(rows + "Attributions/_buttonRow/_button"));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal(new[] { "[OpenURL] " + DorvorioConstants.DorvorioDocumentationUrl },
                opened.ToString().Split(Environment.NewLine).Where(l => l.StartsWith("[OpenURL]")));
            Assert.IsType<AttributionsModal>(modals.CurrentOpenModal.Value);
            Assert.True(modals.GetModal<LayersModal>().FullscreenOn);
            modals.GetModal<LayersModal>().FullscreenOn = false;
        }
    }
}

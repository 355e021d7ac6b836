using System;
using System.IO;
using ApiServer;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Player;
using Dorvorio.Pres.MonoBehaviours.UI.Modals;
using Dorvorio.Startup;
using UnityEngine;
using Xunit;

namespace Dorvorio.Tests.Start
{
    /// <summary>
    /// The start as the user sees it: the main scene, built as the Player builds it, against the
    /// backend stand-in.
    /// </summary>
    [Collection("FrameLoop")]
    public class StartTests
    {
        private const string LogInPanel = "_loadingScreenCanvasPrefab(Clone)/LogInPanel/";

        [Fact]
        public void SigningInRunsTheStartupAndOpensTheLayersModal()
        {
            var data = Path.Combine(Path.GetTempPath(), "dorvorio-start-" + Guid.NewGuid().ToString("N"));
            var server = ApiServerApp.Start("http://127.0.0.1:0", Path.Combine(data, "server"), "demo@example.com:secret:Default");
            try
            {
                Scenes.Load(Scenes.Main, Path.Combine(data, "player"), server.BaseUrl);
                FrameLoop.Run(2);

                Commands.Type(Commands.Find(LogInPanel + "_emailInputRow/_emailInput"), "demo@example.com");
                Commands.Type(Commands.Find(LogInPanel + "_passwordInputRow/_passwordInput"), "secret");
                Commands.Click(Commands.Find(LogInPanel + "_signInButtonRow/_signInButton"));

                Assert.True(FrameLoop.RunUntil(() => SceneInitBase.InitializationFinished, 5000));
                Assert.IsType<LayersModal>(UiManager.Instance.Canvases.MainCanvas.ModalsContainer.CurrentOpenModal.Value);
            }
            finally
            {
                FrameLoop.Quit();
                server.Dispose();
                Directory.Delete(data, true);
            }
        }
    }
}

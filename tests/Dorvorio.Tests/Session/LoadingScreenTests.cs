using System;
using System.IO;
using ApiServer;
using Dorvorio.Player;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Startup;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Dorvorio.Tests.Session
{
    /// <summary>
    /// The sign-in and password reset pages of the loading screen as the start places them, against
    /// a fresh backend stand-in.
    /// </summary>
    [Collection("FrameLoop")]
    public class LoadingScreenTests : IDisposable
    {
        private const string Screen = "LoadingScreen/";
        private readonly ApiServerApp _server;
        private readonly LoadingScreenCanvas _canvas;

        public LoadingScreenTests()
        {
            FrameLoop.Reset(Directory.CreateTempSubdirectory("dorvorio-loading").FullName);
            _server = ApiServerApp.Start("http://127.0.0.1:0", null, "ann@example.com:secret:Acme");
            DorvorioConstants.ProdBaseUrl = _server.BaseUrl + "/";
            SceneInitBase.CurrentBuildType = SceneInitBase.BuildType.Production;
            using (FrameLoop.BeginSceneLoad())
            {
                new GameObject("Managers");
                new GameObject("EventSystem").AddComponent<EventSystem>();
                _canvas = new GameObject("LoadingScreen").AddComponent<LoadingScreenCanvas>();
            }
            _canvas.ShowLogInScreen();
        }

        public void Dispose() => _server.Dispose();

        private static string Text(string path) => Commands.Find(Screen + path).GetComponent<TMP_Text>().text;

        [Fact]
        public void ResetPageShowsSendsTheRequestAndGoesBack()
        {
            Commands.Click(Commands.Find(Screen + "LogInPanel/_forgotPasswordButtonRow/_forgotPasswordButton"));
            Commands.Type(Commands.Find(Screen + "SendPwRequestPanel/_emailInputRow/_emailInput"), "ann@example.com");
            Commands.Click(Commands.Find(Screen + "SendPwRequestPanel/_sendButtonRow/_sendButton"));

            Assert.True(FrameLoop.RunUntil(() => Text("SendPwRequestPanel/_messageTextRow/_messageText") != "", 5000));
            Assert.Equal("A link to set a new password has been sent to ann@example.com.", Text("SendPwRequestPanel/_messageTextRow/_messageText"));
            Commands.Click(Commands.Find(Screen + "SendPwRequestPanel/_backButtonRow/_backButton"));
            Assert.Equal(LoadingScreenCanvas.LoginPage.Login, _canvas.CurrentLoginPage);
        }
    }
}
